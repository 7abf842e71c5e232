/*
 * Plain holder for one currency entry: idefindesx, Name and Symbol, defaulting to 0 and empty
 * strings.
 */
namespace FenveLor.Models
{
    public class CurrencyData
    {
        public int idefindesx { get; set; } = 0;
        public string Name { get; set; } = "";
        public string Symbol { get; set; } = "";
    }
}
