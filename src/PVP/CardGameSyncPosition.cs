/*
 * Adds two stored start points, real and client, to the 2D position sync element.
 */
using UnityEngine;

namespace PVP
{
    public class CardGameSyncPosition : SyncGfx2DElementPosition
    {
        public Vector2 realStartPoint;
        public Vector2 clientStartPoint;
    }
}
