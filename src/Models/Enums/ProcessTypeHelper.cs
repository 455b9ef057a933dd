namespace PelvoTro.Models.Enums
{
    public static class ProcessTypeHelper
    {
        /// <summary>
        /// Reads free text that is not an enum name: text naming both batch and continuous gives
        /// Both, text naming only one gives that one, anything else gives null.
        /// </summary>
        public static ProcessType? FromString(string value)
        {
            var batch = value.Contains("batch", StringComparison.OrdinalIgnoreCase);
            var continuous = value.Contains("continuous", StringComparison.OrdinalIgnoreCase);

            if (batch && continuous)
            {
                return ProcessType.Both;
            }
            if (batch)
            {
                return ProcessType.Batch;
            }
            if (continuous)
            {
                return ProcessType.Continuous;
            }
            return null;
        }
    }
}
