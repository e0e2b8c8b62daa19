namespace Diplomatie
{
    /// <summary>
    /// Content type of the text files (country/text{n}, country/Dial{n}): nb strings in text.
    /// </summary>
    public class OText
    {
        public int nb;
        public string[] text;
    }
}
