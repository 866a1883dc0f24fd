/*
 * Defines the app-side Car model and converts it to and from the CarDto transfer type used by the
 * cars API.
 */
using Lanmerio.Common.Ecom.DTO;

namespace Lanmerio.Common.Ecom.Drive
{
    public class Car
    {
        public int? Id { get; set; }
        public bool IsDefault { get; set; }
        public string CarNumber { get; set; } = string.Empty;
        public string CarMark { get; set; } = string.Empty;
        public string CarColor { get; set; } = string.Empty;
    }

    public static class CarMapper
    {
        /// <summary>
        /// Copies each field across, mapping the DTO's Default flag onto IsDefault. The reverse
        /// mapping below does the same in the other direction.
        /// </summary>
        public static Car ToModel(CarDto carDto)
        {
            return new Car
            {
                Id = carDto.Id,
                CarColor = carDto.CarColor,
                CarMark = carDto.CarMark,
                CarNumber = carDto.CarNumber,
                IsDefault = carDto.Default
            };
        }

        public static CarDto ToDTO(Car car)
        {
            return new CarDto
            {
                Id = car.Id,
                CarColor = car.CarColor,
                CarMark = car.CarMark,
                CarNumber = car.CarNumber,
                Default = car.IsDefault
            };
        }
    }
}
