/*
 * Resizes a dialogue frame to fit its text. SetBoxText sets the text and measures its mesh. It
 * then sets the frame height to the text height plus textOffsetY above and below, keeping the
 * template's width, and places the text inside the frame according to the text's horizontal pivot.
 * If the frame's position.y minus size.y still lies above the icon's y, the title and content move
 * down by half that gap.
 */
using UnityEngine;

public class RescaleDialogueBoxComponent : Gfx2DComponent {

    public Gfx2DRect        boxSizeTemplate ;
    public Gfx2DRect        boxFrameToRescale ;
    public Gfx2DMesh_Text   textToUpdate ;
    public Gfx2DRect        boxContent;
    public Gfx2DRect        boxTitle;
    public Gfx2DRect        boxIcon;
    public float textOffsetY = 30;



    public bool SetBoxText( string _text){
        // Empty or null text returns false without activating the object or changing the layout.
        if( string.IsNullOrEmpty(_text))
            return false;

        Vector2 initialBoxSize = textToUpdate.Rect2D.size;

        gameObject.SetActive(true);

        textToUpdate.SetText(_text);

        Bounds aMeshBound = textToUpdate.GetMeshBounds();
        // The mesh bounds scaled by the rect's virtual size give the text's laid-out size; only y
        // is used below.
        Vector2 aNewRectPosition
            = Vector2.Scale( textToUpdate.Rect2D.GetVirtualSize(),
            new Vector2(aMeshBound.size.x,
                        aMeshBound.size.y));

         // E.g. text 100 high with textOffsetY 30 gives a frame 160 high.
         Vector2 aNewBoxSize = new Vector2(boxSizeTemplate.size.x,
                            aNewRectPosition.y+2*textOffsetY);




        boxFrameToRescale.size = aNewBoxSize;
        boxFrameToRescale.RefreshLayout();


        Vector2 aDiffUsedSpaceBoxText = (boxFrameToRescale.size - textToUpdate.Rect2D.size);

        // Pivot 0 shifts the text right and down by half the spare space, and pivot 1 shifts it
        // left and down. Any other pivot leaves the text where it was.
        if (textToUpdate.Rect2D.pivot.x == 0)
        {
            textToUpdate.Rect2D.position = boxFrameToRescale.position -
                    new Vector2(-aDiffUsedSpaceBoxText.x, aDiffUsedSpaceBoxText.y) / 2;
        }
        else if(textToUpdate.Rect2D.pivot.x == 1)
        {
            textToUpdate.Rect2D.position = boxFrameToRescale.position -
            aDiffUsedSpaceBoxText /2f;
        }
        

        textToUpdate.Rect2D.RefreshLayout();

        if (boxFrameToRescale.position.y - boxFrameToRescale.size.y > boxIcon.position.y)
        {
            Vector2 aDiff = new Vector2(0, (boxFrameToRescale.position.y - boxFrameToRescale.size.y - boxIcon.position.y) / 2);
            boxTitle.position -= aDiff;
            boxTitle.RefreshLayout();
            boxContent.position -= aDiff;
            boxContent.RefreshLayout();
        }

        return true;
    }

    public float GetBoxBottomY() {
        return boxFrameToRescale.position.y - boxFrameToRescale.size.y;
    }
    
}
