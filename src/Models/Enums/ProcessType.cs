namespace PelvoTro.Models.Enums
{
    /// <summary>
    /// Batch and Continuous are the integer statuses stored in a product's
    /// ProductFinderBatchOrContinuous JSON; Both means no restriction.
    /// </summary>
    public enum ProcessType
    {
        Batch = 1,
        Continuous = 2,
        Both = 3
    }
}
