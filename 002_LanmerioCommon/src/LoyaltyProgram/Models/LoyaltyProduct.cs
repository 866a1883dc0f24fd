/*
 * An immutable product line: code, domain, name, price, quantity, an image id, and the points,
 * express points and stamps tied to it.
 */
namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class LoyaltyProduct
    { 
        /// <summary>
        /// Arguments are stored unchanged, but the parameter order differs from the property order,
        /// with name passed last.
        /// </summary>
        public LoyaltyProduct(string code, string domain, decimal points, decimal expressPoints, decimal stamps, double quantity, double price, long image, string name)
        {
            Code = code;
            Domain = domain;
            Points = points;
            ExpressPoints = expressPoints;
            Stamps = stamps;
            Quantity = quantity;
            Price = price;
            Image = image;
            Name = name;
        }

        public string Name { get;}
    
        public string Code { get; }

        public string Domain { get; }

        public double Price { get; }

        public long Image { get; }

        public double Quantity { get; }
    
        public decimal Points { get; }

        public decimal ExpressPoints { get; }
        
        public decimal Stamps { get; }
    }
}
