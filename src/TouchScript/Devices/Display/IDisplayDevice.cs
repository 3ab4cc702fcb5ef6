namespace TouchScript.Devices.Display {
    /// <summary>
    /// Display device description.
    /// </summary>
    public interface IDisplayDevice {
        /// <summary>
        /// Device name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Device DPI.
        /// </summary>
        float DPI { get; set; }
    }
}
