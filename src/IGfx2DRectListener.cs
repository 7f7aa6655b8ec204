/// <summary>
/// Contract with one parameterless callback for a layout refresh.
/// </summary>
public interface IGfx2DRectListener
{
    void OnRefreshLayout();
}
