namespace Logica_VALVATOR
{
    /// <summary>
    /// Holds the reader whose card is being worked on.
    /// </summary>
    public class CardSelector
    {
        public LectorPcsc pcscReader;
    }
}
