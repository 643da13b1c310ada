namespace SchoolApp.Base.Controls.ActionButtons
{
    /// <summary>
    /// Direction of inner button expansion.
    /// </summary>
    public enum ExpandDirection
    {
        /// <summary>
        /// Up is zero, so it is also this enum's default value.
        /// </summary>
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3
    }
}
