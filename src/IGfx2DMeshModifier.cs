/// <summary>
/// Contract for objects that change a mesh and accept an alpha value.
/// </summary>
public interface IGfx2DMeshModifier
{
    void ModifyMesh(Gfx2DMesh m);
    void SetAlpha(float fAplha);
}
