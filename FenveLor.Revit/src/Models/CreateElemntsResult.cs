namespace FenveLor.Models
{
    /// <summary>
    /// How many elements of one name an import created.
    /// </summary>
    public class CreateElemntsResult
    {
        public string Category { get; set; } = "";
        public int Number { get; set; }
    }
}
