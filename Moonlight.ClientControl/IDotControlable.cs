namespace Moonlight.ClientControl
{
    /// <summary>
    /// What the dot needs of the window that holds it.
    /// </summary>
    public interface IDotControlable
    {
        double MaskOpacity { get; set; }

        void Exit();
    }
}
