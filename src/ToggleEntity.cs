/*
 * Shows or hides a widget according to an on/off flag that starts off. Setting Value or attaching
 * a widget refreshes it, and layout is refreshed only while the widget is shown. With no widget,
 * the flag is just stored.
 */
using UnityEngine;

public class ToggleEntity : Entity
{
    protected Gfx2DRect widget;
    protected bool on;

    public ToggleEntity(SideLogic sideLogic)
        : base(sideLogic)
    {
        on = false;
    }

    public void SetWidget(Gfx2DRect widget_)
    {
        widget = widget_;
        Refresh();
    }

    public override void Refresh()
    {
        base.Refresh();

        if (widget != null)
        {
            widget.gameObject.SetActive(on);
            if (on)
            {
                widget.RefreshLayout();
            }
        }
    }

    public virtual bool Value
    {
        get { return on; }
        set
        {
            on = value;
            Refresh();
        }
    }

    public override bool HasWidget()
    {
        return widget != null;
    }
}
