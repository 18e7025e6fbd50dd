namespace Quamelio
{
    // R regular height, T tall.
    public enum CabSize
    {
        /// <summary>
        /// Order matters: the design scene indexes its cabinets by this order.
        /// </summary>
        Cab2500R, Cab2500T, Cab3500R, Cab3500T
    }
}
