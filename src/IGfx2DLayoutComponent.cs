/// <summary>
/// Contract for layout items exposing a 2D rectangle, size and position updates, and sizing flags.
/// </summary>
public interface IGfx2DLayoutComponent
{
    Gfx2DRect Rect2D { get; }

    void UpdateSize();
    void UpdatePosition();
    bool HasVariableSize();
    bool HasVariableSpacing();
    bool IsUpdatingChildren();
}
