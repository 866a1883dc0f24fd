/*
 * Turns an optional nutrition record into display strings and visibility flags for a product
 * details element. The constructor only stores the parameter, and nothing is computed until Start
 * runs. Start formats each of the four nutrient values, derives a per-nutrient availability flag
 * from the formatted text, and finally decides whether the whole element is shown. Every bindable
 * property has a private setter that raises a change notification only when the value actually
 * differs.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

public class ProductDetailsNutrientsElementViewModel : ElementViewModel
{
	/// <summary>
	/// May be null or hold a null EnergyValue. Start treats both cases the same as having no
	/// nutrition data.
	/// </summary>
	private readonly ProductDetailsNutrientsElementViewModel.Parameter _parameter;

	private bool isVisible;

	private bool proteinsAvailable;

	private bool fatsAvailable;

	private bool carbsAvailable;

	private bool caloriesAvailable;

	/// <summary>
	/// These start empty so bindings see an empty string rather than null before Start runs. Start
	/// never assigns null here because of its ?? fallback.
	/// </summary>
	private string proteins = "";

	private string fats = "";

	private string carbs = "";

	private string calories = "";

	/// <summary>
	/// These labels are fixed texts set once. Only the numeric values and flags below ever change.
	/// </summary>
	public string Title { get; } = "Пищевая ценность на 100г продукта";


	public string ProteinsTitle { get; } = "белки";


	public string FatsTitle { get; } = "жиры";


	public string CarbsTitle { get; } = "углеводы";


	public string CaloriesTitle { get; } = "калорийность";


	/// <summary>
	/// Set only in Start. It is true whenever an EnergyValue exists, even if all four nutrients are
	/// missing, so the element can be shown with every nutrient row hidden.
	/// </summary>
	public bool IsVisible
	{
		get
		{
			return isVisible;
		}
		private set
		{
			ProductDetailsNutrientsElementViewModel productDetailsNutrientsElementViewModel = this;
			if (isVisible != value)
			{
				isVisible = value;
				productDetailsNutrientsElementViewModel.RaisePropertyChanged("IsVisible");
			}
		}
	}

	public bool ProteinsAvailable
	{
		get
		{
			return proteinsAvailable;
		}
		private set
		{
			ProductDetailsNutrientsElementViewModel productDetailsNutrientsElementViewModel = this;
			if (proteinsAvailable != value)
			{
				proteinsAvailable = value;
				productDetailsNutrientsElementViewModel.RaisePropertyChanged("ProteinsAvailable");
			}
		}
	}

	public bool FatsAvailable
	{
		get
		{
			return fatsAvailable;
		}
		private set
		{
			ProductDetailsNutrientsElementViewModel productDetailsNutrientsElementViewModel = this;
			if (fatsAvailable != value)
			{
				fatsAvailable = value;
				productDetailsNutrientsElementViewModel.RaisePropertyChanged("FatsAvailable");
			}
		}
	}

	public bool CarbsAvailable
	{
		get
		{
			return carbsAvailable;
		}
		private set
		{
			ProductDetailsNutrientsElementViewModel productDetailsNutrientsElementViewModel = this;
			if (carbsAvailable != value)
			{
				carbsAvailable = value;
				productDetailsNutrientsElementViewModel.RaisePropertyChanged("CarbsAvailable");
			}
		}
	}

	public bool CaloriesAvailable
	{
		get
		{
			return caloriesAvailable;
		}
		private set
		{
			ProductDetailsNutrientsElementViewModel productDetailsNutrientsElementViewModel = this;
			if (caloriesAvailable != value)
			{
				caloriesAvailable = value;
				productDetailsNutrientsElementViewModel.RaisePropertyChanged("CaloriesAvailable");
			}
		}
	}

	/// <summary>
	/// The ordinal comparison means a notification fires only for an exact text change, so
	/// rerunning Start with the same data notifies nothing.
	/// </summary>
	public string Proteins
	{
		get
		{
			return proteins;
		}
		private set
		{
			ProductDetailsNutrientsElementViewModel productDetailsNutrientsElementViewModel = this;
			if (!string.Equals(proteins, value, StringComparison.Ordinal))
			{
				proteins = value;
				productDetailsNutrientsElementViewModel.RaisePropertyChanged("Proteins");
			}
		}
	}

	public string Fats
	{
		get
		{
			return fats;
		}
		private set
		{
			ProductDetailsNutrientsElementViewModel productDetailsNutrientsElementViewModel = this;
			if (!string.Equals(fats, value, StringComparison.Ordinal))
			{
				fats = value;
				productDetailsNutrientsElementViewModel.RaisePropertyChanged("Fats");
			}
		}
	}

	public string Carbs
	{
		get
		{
			return carbs;
		}
		private set
		{
			ProductDetailsNutrientsElementViewModel productDetailsNutrientsElementViewModel = this;
			if (!string.Equals(carbs, value, StringComparison.Ordinal))
			{
				carbs = value;
				productDetailsNutrientsElementViewModel.RaisePropertyChanged("Carbs");
			}
		}
	}

	public string Calories
	{
		get
		{
			return calories;
		}
		private set
		{
			ProductDetailsNutrientsElementViewModel productDetailsNutrientsElementViewModel = this;
			if (!string.Equals(calories, value, StringComparison.Ordinal))
			{
				calories = value;
				productDetailsNutrientsElementViewModel.RaisePropertyChanged("Calories");
			}
		}
	}

	/// <summary>
	/// Stores the parameter only and reads no values, so the properties keep their defaults until
	/// Start.
	/// </summary>
	public ProductDetailsNutrientsElementViewModel(ProductDetailsNutrientsElementViewModel.Parameter parameter)
	{
		_parameter = parameter;
	}

	public override async Task Start()
	{
		// Base start-up completes before any property is assigned.
		await base.Start();
		// A fixed en-US culture keeps the decimal separator a dot whatever the device culture, so
		// 12.5 is shown as "12.5" and not "12,5".
		CultureInfo specificCulture = CultureInfo.CreateSpecificCulture("en-US");
		// The format keeps at least one integer digit and up to two decimals, dropping trailing
		// zeros: 3.456 gives "3.46", 10.0 gives "10", 0.5 gives "0.5". A null anywhere in the
		// chain yields an empty string.
		Proteins = _parameter?.EnergyValue?.Proteins?.ToString("####0.##", specificCulture) ?? string.Empty;
		Fats = _parameter?.EnergyValue?.Fats?.ToString("####0.##", specificCulture) ?? string.Empty;
		Carbs = _parameter?.EnergyValue?.Carbs?.ToString("####0.##", specificCulture) ?? string.Empty;
		Calories = _parameter?.EnergyValue?.Calories?.ToString("####0.##", specificCulture) ?? string.Empty;
		// A formatted number is never blank, so each flag is true exactly when its value was
		// present. These lines must follow the string assignments because they read those
		// properties.
		ProteinsAvailable = !string.IsNullOrWhiteSpace(Proteins);
		FatsAvailable = !string.IsNullOrWhiteSpace(Fats);
		CarbsAvailable = !string.IsNullOrWhiteSpace(Carbs);
		CaloriesAvailable = !string.IsNullOrWhiteSpace(Calories);
		// Visibility depends only on the record existing, not on any individual nutrient.
		IsVisible = _parameter?.EnergyValue != null;
	}

	/// <summary>
	/// Immutable carrier for the nutrition record handed to the constructor. EnergyValue may be
	/// null.
	/// </summary>
	public class Parameter
	{
		public Lanmerio.Common.Ecom.ProducModels.EnergyValue EnergyValue { get; }

		public Parameter(Lanmerio.Common.Ecom.ProducModels.EnergyValue energyValue)
		{
			EnergyValue = energyValue;
		}
	}
}
