/*
 * Holds one question-and-answer entry and whether it is expanded, raising PropertyChanged with the
 * property's name only when a setter stores a different value.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Lanmerio.Common.InfoPages.Models
{
	public class FAQEntry : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		bool m_isExpanded;
		public bool isExpanded
		{
			get => m_isExpanded;
			set
			{
				if (m_isExpanded == value)
					return;
				m_isExpanded = value;
				OnPropertyChanged();
			}
		}

		int m_id;
		public int Id
		{
			get => m_id;
			set
			{
				if (m_id == value)
					return;
				m_id = value;
				OnPropertyChanged();
			}
		}

		string m_question;
		public string Question
		{
			get => m_question;
			set
			{
				// Ordinal comparison treats two nulls as equal, so assigning null over null raises
				// nothing.
				if (string.Equals(m_question, value, StringComparison.Ordinal))
					return;
				m_question = value;
				OnPropertyChanged();
			}
		}

		string m_answer;
		public string Answer
		{
			get => m_answer;
			set
			{
				if (string.Equals(m_answer, value, StringComparison.Ordinal))
					return;
				m_answer = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Values go through the setters, but no handler can be attached yet, so these assignments
		/// raise no visible events.
		/// </summary>
		public FAQEntry(int id, string question, string answer)
		{
			Id = id;
			Question = question;
			Answer = answer;
		}

		/// <summary>
		/// CallerMemberName fills in the calling setter's name, such as "Answer".
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
