/*
 * A toggle whose Value setter stores the value and refreshes only when the value actually changes.
 */
using UnityEngine;

public class MulliganEntity : ToggleEntity
{
    public MulliganEntity(SideLogic sideLogic)
        : base(sideLogic)
    {
    }

    public override bool Value
    {
        get { return on; }
        set
        {
            if (value != on)
            {
                on = value;
                Refresh();
            }
        }
    }
}
