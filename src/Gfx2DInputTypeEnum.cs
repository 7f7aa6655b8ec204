/*
 * Pointer input kinds numbered from none (0), covering press, click and drag phases.
 */
using UnityEngine;

public enum Gfx2DInputTypeEnum
{
    none,

    down,
    up,
    click,
    longPress,

    beginDrag,
    drag,
    endDrag,
    cancelDrag
}
