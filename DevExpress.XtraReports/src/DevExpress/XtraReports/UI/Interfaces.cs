/*
 * Contracts for moving bands up or down, reporting standalone status, and spreading weighted
 * amounts among linked siblings in a container.
 */
namespace DevExpress.XtraReports.UI
{
    internal interface IMoveableBand
    {
        bool CanBeMoved(BandReorderDirection direction);
        void Move(BandReorderDirection direction);
    }
    public interface IStandalone
    {
        bool IsStandalone();
    }
    internal interface IWeighty
    {
        double Weight { get; set; }
        int Amount { get; }
        IWeightyContainer Parent { get; }
        IWeighty Previous { get; }
        IWeighty Next { get; }
    }
    internal interface IWeightyContainer
    {
        double AmountOfOneWeight { get; }
        int ExtendingAmount { get; set; }
        int Position { get; set; }
        /// <summary>
        /// The amount is passed by ref, so the container can change the caller's remaining value.
        /// </summary>
        void AddAmountToChildren(Side side, ref int amount);
    }
}
