/*
 * Presents one DialogueLine in a dialogue box. Init can swap in the alternate-colour frames and
 * title colours, then shows the speaker icon, fills the title and text, and adds the line's
 * special item. Callers drive AddBackground, voice-over playback and the next indicator
 * separately. AddItemInHolder instantiates each visual asset from the line into its holder and
 * destroys the previous instance first, so successive lines reuse the same holders. With
 * rescaleTextBox set, the text goes through RescaleDialogueBoxComponent and the next indicator is
 * re-anchored under the resized frame.
 */
using UnityEngine;
using UnityEngine.Events;

public class StoryLineComponent : Gfx2DComponent
{
    public Gfx2DRect specialItemHolder;
    public Gfx2DRect icon;
    public Gfx2DRect iconHolder;

    public Gfx2DRect bkgHolder;

    public Gfx2DMesh_Text boxTitle;
    public Gfx2DMesh_Text boxText;

    public Sprite otherColorBoxFrameSprite;
    public Sprite otherColorIconFrameSprite;

    public Color otherColorTitleTextColor;
    public Color otherColorTitleTextColorStroke;

    public Gfx2DMesh_Sprite boxFrameSprite;
    public Gfx2DMesh_Sprite iconFrameSprite;

    public GameObject nextIndicatorHolder;
    public GameObject nextIndicatorPrefab;
    private GameObject nextIndicatorObj;

    public RescaleDialogueBoxComponent rescaleDialogueComp;

    [HideInInspector]
    public UnityEvent onLinePresented;

    /// <summary>
    /// Set from code rather than the inspector. rescaleTextBox picks the resizing text path, and
    /// useIcon and useBackground let AddIcon and AddBackground skip their assets.
    /// </summary>
    [HideInInspector]
    public bool rescaleTextBox = false;
    [HideInInspector]
    public bool useIcon = true;
    [HideInInspector]
    public bool useBackground = true;
    private GameObject specialItemObj;
    private GameObject characterIconObj;
    private GameObject bkgIconObj;

    public float nextIndicatorOffsetForResizableBox = 5;

    /* Entry point pentru Dialogue Script*/
    public void Init(DialogueLine _dialogueLine)
    {
        // A null line leaves the box unchanged.
        if (_dialogueLine == null)
            return;

        // Nothing in this component restores the default sprites or colours, so the alternate look
        // stays for later lines.
        if (_dialogueLine.useOtherColor)
        {
            SetupOtherColor();
        }

        AddIcon(_dialogueLine,true);
        UpdateTexts(_dialogueLine);
        AddSpecialItem(_dialogueLine);

    }


    public void UpdateTexts(DialogueLine _dialogueLine)
    {
        if (_dialogueLine == null)
            return;
        
        if (boxTitle != null)
        {
            boxTitle.SetText(_dialogueLine.displayName);
        }

        // The next indicator is placed just above the frame's bottom edge. With the frame at y
        // 200, 160 high, an offset of 5 and an indicator 20 high, it goes to 200 - 160 + 5 + 10 =
        // 55. nextIndicatorHolder must carry a Gfx2DRect.
        if (rescaleTextBox && rescaleDialogueComp != null)
        {
            rescaleDialogueComp.SetBoxText(_dialogueLine.FormatedTextLine);
            Gfx2DRect aRect = nextIndicatorHolder.GetComponent<Gfx2DRect>();
            aRect.position = new Vector2(aRect.position.x, rescaleDialogueComp.boxFrameToRescale.position.y 
                - rescaleDialogueComp.boxFrameToRescale.size.y + nextIndicatorOffsetForResizableBox+ aRect.size.y/2);
            aRect.RefreshLayout();
        }
        else
            boxText.SetText(_dialogueLine.FormatedTextLine);
    }

    public void SetupOtherColor()
    {
        if (boxFrameSprite != null)
        {
            boxFrameSprite.SetSprite(otherColorBoxFrameSprite);
        }
        if (iconFrameSprite != null)
        {
            iconFrameSprite.SetSprite(otherColorIconFrameSprite);
        }

        if (boxTitle != null)
        {       

            // Both colour modifiers must be on the title object. CreateMesh rebuilds the title so
            // the new colours take effect.
            boxTitle.GetComponent<Gfx2DMeshTextModifier_FontColor_Simple>().SetColor(otherColorTitleTextColor);
            boxTitle.GetComponent<Gfx2DMeshTextModifier_StrokeColor_Simple>().SetColor(otherColorTitleTextColorStroke);
            boxTitle.CreateMesh();
        }
    }

    public void AddIcon(DialogueLine _dialogueLine, bool _refreshHolder = true)
    {
        // Without an icon the title's parent is hidden as well, so a line with no face shows no
        // speaker name.
        if (!useIcon
            || _dialogueLine == null
            || _dialogueLine.face == null)
        {
            icon.gameObject.SetActive(false);
            if (boxTitle != null)
            {
                boxTitle.Rect2D.parentElement.gameObject.SetActive(false);
             }
            return;
        }
        else
        {
            icon.gameObject.SetActive(true);
            if (boxTitle != null)
            {
                boxTitle.Rect2D.parentElement.gameObject.SetActive(true);
            }

        }

        // A null asset returns here with the icon visible but its previous content kept.
        GameObject aResourceToLoad = _dialogueLine.face.Acquire();
        if (aResourceToLoad == null)
            return;


        AddItemInHolder(aResourceToLoad, ref iconHolder, ref characterIconObj, _refreshHolder);

        // The instantiated prefab must have a Gfx2DMesh_Sprite on its root.
        Gfx2DMesh_Sprite iconSprite = characterIconObj.GetComponent<Gfx2DMesh_Sprite>();


        iconSprite.keepAspectRatio = true;

        iconSprite.anchor.x = 0.5f;

        // The flip is only ever set to true. Because the sprite is a fresh instance, an unflipped
        // line keeps the prefab's setting.
        if( _dialogueLine.faceFlipHorizontal)
        {
            iconSprite.flipHorizontal = true;
        }

        // Refreshes this component's own layout after the icon has changed.
        Rect2D.RefreshLayout();
    }


    public void AddBackground(DialogueLine _dialogueLine, bool _refreshHolder = true)
    {
        // Init never calls this, so callers add backgrounds themselves.
        if (!useBackground
            || _dialogueLine == null
            || _dialogueLine.dialogueBackground == null )
            return;


        GameObject aResourceToLoad = _dialogueLine.dialogueBackground.Acquire();
        if (aResourceToLoad == null)
            return;


        AddItemInHolder(aResourceToLoad, ref bkgHolder, ref bkgIconObj, _refreshHolder);


    }    

    public void AddSpecialItem(DialogueLine _dialogueLine, bool _refreshHolder = true, bool _animateAlpha = true)
    {
        if (_dialogueLine == null
            || _dialogueLine.specialItem == null
            || _dialogueLine.specialItem.uiFullPrefabRes == null)
            return;


        GameObject aResourceToLoad = _dialogueLine.specialItem.uiFullPrefabRes.Acquire();
        if (aResourceToLoad == null)
            return;

        AddItemInHolder(aResourceToLoad, ref   specialItemHolder, ref specialItemObj, _refreshHolder);
        // When animating, alpha is reset to 0 and applied at once. Otherwise both the alpha
        // animator and the holder's Animator are disabled, so the holder must then have an
        // Animator.
        Gfx2DAnimate_AlphaInChildren aAlphaAnimate = specialItemHolder.GetComponent<Gfx2DAnimate_AlphaInChildren>();
        if( aAlphaAnimate != null  )
        {
            if(_animateAlpha)
            {
                aAlphaAnimate.alpha = 0.0f;
                aAlphaAnimate.UpdateAlpha();
            }
            else
            {
                aAlphaAnimate.enabled = false;
                specialItemHolder.GetComponent<Animator>().enabled = false;
            }
        } 

    }

    public void PlayVoiceOver(DialogueLine _dialogueLine)
    {
        if ( _dialogueLine != null && _dialogueLine.voiceOver != null ){
            // Plays from the acquired object directly; nothing is instantiated.
            GameObject aResourceToLoad = _dialogueLine.voiceOver.Acquire();
            if( aResourceToLoad != null){
                AudioClipComponent aClip = aResourceToLoad.GetComponent<AudioClipComponent>();
                if(  aClip != null )
                    aClip.Play();
            }
        }
    }

    public float GetVoiceOverSize(DialogueLine _dialogueLine)
    {
        // Returns the clip length in seconds, or 0 when the line, asset, component or clip is
        // missing.
        if (_dialogueLine != null && _dialogueLine.voiceOver != null)
        {
            GameObject aResourceToLoad = _dialogueLine.voiceOver.Acquire();
            if (aResourceToLoad == null)
                return 0.0f;

            AudioClipComponent aClip = aResourceToLoad.GetComponent<AudioClipComponent>();
            if (aResourceToLoad != null && aClip != null && aClip.audioClip != null )
                return aClip.audioClip.length;

        }

        return 0;
    }


    public void SetNextIndicator(bool _isActive)
    {   // onetime init of next indicator
        // The prefab instance is created the first time the indicator is shown and reused
        // afterwards; later calls only toggle the holder.
        if( _isActive && nextIndicatorObj == null)
        {
            nextIndicatorObj = Instantiate(nextIndicatorPrefab, nextIndicatorHolder.transform);
            nextIndicatorObj.SetActive(true);
        }
        nextIndicatorHolder.SetActive(_isActive);
    }
    

    public float GetBottomOffset()
    {
        // Bottom of the rescale box (position.y minus size.y), measured relative to this
        // component's y.
        return rescaleDialogueComp.Rect2D.position.y - rescaleDialogueComp.Rect2D.size.y - Rect2D.position.y;
    }

    public float GetBottomY()
    {
        float rescaleDialogueBoxY = rescaleDialogueComp.Rect2D.position.y - rescaleDialogueComp.Rect2D.size.y;
        // With the icon active, returns the lower of the box bottom and this component's y;
        // otherwise returns the box bottom alone.
        if(icon.isActiveAndEnabled)
        {
            return Mathf.Min( rescaleDialogueBoxY, Rect2D.position.y);
        }
        else
        {
            return rescaleDialogueComp.Rect2D.position.y - rescaleDialogueComp.Rect2D.size.y;
        }
    }

    public void OnLinePresented()
    {
        if (onLinePresented != null)
            onLinePresented.Invoke();
    }


    /// <summary>
    /// Replaces whatever instance _itemObj held. It destroys that instance, activates the holder,
    /// instantiates _item under the holder's transform and activates the copy. The holder's layout
    /// is refreshed only on request.
    /// </summary>
    private void AddItemInHolder(GameObject _item, ref Gfx2DRect _itemHolder, ref GameObject _itemObj, bool _refreshHolder)
    {
        if (_item == null) return;

        if (_itemObj != null)
        {
            Util.Destroy(_itemObj);
            _itemObj = null;
        }
        _itemHolder.gameObject.SetActive(true);

        _itemObj = Instantiate(_item, _itemHolder.transform);
        _itemObj.SetActive(true);

        if (_refreshHolder)
            _itemHolder.RefreshLayout();
    }
}
