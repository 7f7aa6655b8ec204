/*
 * Sets the list's current size as the minimum size of a horizontal page list's mask, content and
 * page template, then refreshes layout; does nothing when no list is assigned.
 */
using UnityEngine;

public class MenuSagaRescaleListComponents : Gfx2DComponent
{
    public Gfx2DListCtrlHorizontalPages pagesList;

    public void RescaleList()
    {
        if (pagesList != null)
        {
            pagesList.maskRect.minSize = pagesList.listRect.size;
            pagesList.contentRect.minSize = pagesList.listRect.size;
            pagesList.pageTemplateItem.Rect2D.minSize = pagesList.listRect.size;
            Rect2D.RefreshLayout();
        }
    }
}
