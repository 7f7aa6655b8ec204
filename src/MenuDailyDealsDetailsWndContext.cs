/*
 * Window context that carries one Deal to the window opened with it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuDailyDealsDetailsWndContext : Gfx2DWindowContext
{
    public Deal deal;
}
