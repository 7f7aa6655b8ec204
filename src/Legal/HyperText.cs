using System.Text.RegularExpressions;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Legal
{
    /// <summary> Hyper text MonoBehaviour. This MonoBehavior describes a way to create hyper text within a game scene. </summary>
    [ExecuteInEditMode]
    public class HyperText : Text, IPointerDownHandler
    {
        /// <summary> The hyperlink color. </summary>
        public Color32 hyperlinkColor = new Color32 ( 0, 0 ,0xff , 0xff);

        /// <summary> Thickness of the underline. </summary>
        public float underlineThickness = 2;

        /// <summary> The underline offset. </summary>
        public float underlineOffset = 2;
        /// <summary>
        /// Copy of the markup text that FormatOutputText is currently parsing. Fragment indices
        /// count characters in this string.
        /// </summary>
        private string fixedString;

        /// <summary> The previous text. </summary>
        private string previousText = string.Empty;

        /// <summary> List of hyperlinks data. </summary>
        private List<HyperlinkData> m_hyperlinksData = new List <HyperlinkData>();

        /// <summary> Options for controlling the gathering hyperlink. </summary>
        public bool gatheringHyperlinkData = true;

        /// <summary> List of images. </summary>
        private readonly List <Image> imageList = new List<Image>();
        /// <summary> The text builder. </summary>
        private static readonly StringBuilder s_TextBuilder = new StringBuilder();
        /// <summary> The hyperlink regex format. </summary>
        private static readonly Regex s_hyperlinkRegexFormat = new Regex( "<a href=\"([^>\\n\\s]+)\">(.*?)(</a>)", RegexOptions.Singleline );

        /// <summary> The hyperlink tap event. </summary>
        public HrefClickEvent hyperlinkTapEvent;
        /// <summary> The text fragments. </summary>
        private List<TextFragment> textFragments;


        /// <summary> Values that represent TextFragment. </summary>
        private struct TextFragment
        {
            /// <summary> The original text. </summary>
            public string originalText;

            /// <summary> The hyperlink. </summary>
            public string hyperlink;

            /// <summary> The alternate text. </summary>
            public string alternateText;

            /// <summary> Zero-based index of the start. </summary>
            public int startIndex;

            /// <summary> The length. </summary>
            public int length;

            /// <summary> Return a String that represents the current Object. </summary>
            /// <returns> <c>A string that represents the current object.</c></returns>
            public override string ToString()
            {
                // This is only for debug output. Each field goes on its own line.
                string str = string.Empty;
                str += "originalText: " + originalText + "\n";
                str += "hyperlink: " + hyperlink + "\n";
                str += "alternateText: " + alternateText + "\n";
                str += "startIndex: " + startIndex + "\n";
                str += "length: " + length;
                return str;
            }
        }

        /// <summary> Values that represent HyperlinkData. </summary>
        [System.Serializable]
        public class HyperlinkData
        {
            /// <summary> Zero-based index of the start. </summary>
            public int startIndex = 0;

            /// <summary> Zero-based index of the end. </summary>
            public int endIndex = 0;

            /// <summary> The name. </summary>
            public string name = null;

            /// <summary> The boxes around the hyperlink text. </summary>
            public List<Rect> boxes = new List<Rect>();
        }
        /// <summary>
        /// A UnityEvent that receives the href value of the tapped link.
        /// </summary>
        [System.Serializable]
        public class HrefClickEvent : UnityEngine.Events.UnityEvent<string>
        {
        }

        /// <summary> Handles a pointer press on a hyperlink. </summary>
        /// <param name="eventData"> Information describing the event. </param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // Box rects are built from vertex positions, so the tap is converted into the same
            // local rect space before testing.
            Vector2 localMousePos = new Vector2();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localMousePos);
            // The first link in list order whose box contains the point is invoked, then the loop
            // stops. Overlapping boxes therefore fire only one link.
            foreach (HyperlinkData data in m_hyperlinksData)
            {
                var boxes = data.boxes;
                for (var box = 0; box < boxes.Count; ++box)
                {
                    if(boxes[box].Contains(localMousePos))
                    {
                        Debug.Log ( "tap on link " + data.name + " on box " + box );
                        hyperlinkTapEvent.Invoke(data.name);
                        return;
                    }
                }
            }            
        }

        /// <summary>
        /// This is called just before any of the Update methods is called the first time.
        /// Start is called on the frame when a script is enabled just before any of the Update methods are called the first time.
        /// </summary>
        protected override void Start()
        {
            // Marks link data to be gathered again and collects underline images that already
            // exist as children (for example, ones created in edit mode), so the next rebuild can
            // destroy them.
            ResetHyperlinksData ();
            RefreshUnderlineList ();
            base.Start ();
        }

        /// <summary>
        /// Finds children by their UnderlineHelper marker so that only underline images get
        /// destroyed, never other child images.
        /// </summary>
        void RefreshUnderlineList()
        {
            imageList.Clear ();
            UnderlineHelper[] underlineHelpers = GetComponentsInChildren<UnderlineHelper>();
            foreach(UnderlineHelper helper in underlineHelpers)
            {
                Image img = helper.GetComponent<Image>();
                if(img != null)
                {
                    imageList.Add(img);
                }
            }
        }

        void Update()
        {
            // This comparison runs every frame. Reset only runs when the text has really changed.
            if(! previousText.Equals(text))
            {
                ResetHyperlinksData();
            }
        }

        /// <summary>
        /// Reformatting here rebuilds the link index ranges as soon as the text changes, before the
        /// mesh is regenerated.
        /// </summary>
        public override void SetVerticesDirty()
        {
            base.SetVerticesDirty ();
            FormatOutputText ();
        }


        /// <summary> Adds an image. </summary>
        private RectTransform AddBox( Rect rect )
        {
            // The UnderlineHelper marker lets RefreshUnderlineList find this object again.
            GameObject box = new GameObject( "hyperBox" );

            Image img = box.AddComponent <Image>();
            imageList.Add( img );
            box.AddComponent <UnderlineHelper>();
            RectTransform rectTransform = box.GetComponent<RectTransform>();
            rectTransform.SetParent(transform, false);
            // Because both anchors are equal, offsetMin and offsetMax set a fixed size that does
            // not depend on the parent's size.
            rectTransform.anchorMin = (Vector2.one * 0.5f);
            rectTransform.anchorMax = (Vector2.one * 0.5f);
            return rectTransform;
        }

        /// <summary> Clears all the sprites and get ready for a new run. </summary>
        private void ClearSprites()
        {
            foreach (Image image in imageList)
            {
                DestroyImmediate( image.gameObject );
            }
            imageList.Clear();
        }

        /// <summary> Co create boxes. </summary>
        /// <returns> An IEnumerator. </returns>
        public IEnumerator CoCreateBoxes()
        {
            // Runs after the canvas rebuild, so child Images are not created or destroyed during
            // mesh generation.
            yield return new WaitForEndOfFrame();
            int cnt = 0;
            // The images are recreated in the same order as the loop below walks the boxes, so cnt
            // lines each image up with its box.
            ClearSprites ();
            foreach (HyperlinkData data in m_hyperlinksData)
            {
                foreach( Rect rect in data.boxes)
                {
                    AddBox (rect);
                }
            }
            cnt = 0;

            foreach (HyperlinkData data in m_hyperlinksData)
            {
                
                foreach( Rect rect in data.boxes)
                {
                    imageList[cnt].color = hyperlinkColor;
                    RectTransform rectImage = imageList[cnt++].GetComponent<RectTransform>();
                    // With the pivot at top-centre, localPosition places the top edge of the
                    // underline. Its size comes out as (box width, underlineThickness).
                    rectImage.pivot = new Vector2(0.5f, 1);
                    rectImage.offsetMin = new Vector2(-rect.size.x/2, -underlineThickness);
                    rectImage.offsetMax = new Vector2(rect.size.x/2, 0);
                    // Example: a box with centre (10,5), size (40,20) and offset 2 gives y = 5 -
                    // 12 = -7. The line then sits 2 units below the box bottom (-5) and extends
                    // down to -9.
                    rectImage.localPosition = rect.center - Vector2.up * (underlineOffset + rect.size.y / 2);
                }
            }
        }

        /// <summary> Adds a quad to the bounds. </summary>
        /// <param name="arrPos"> The quad positions. </param>
        /// <param name="bounds"> The bounds to grow. </param>
        private void AddQuadToBounds(Vector3[] arrPos, ref Bounds bounds)
        {
            for(int i = 0; i < arrPos.Length; ++i)
            {
                bounds.Encapsulate(arrPos[i]);
            }
        }

        /// <summary> Query if the quad lies below the given bounds. </summary>
        /// <param name="arrPos"> The quad positions. </param>
        /// <param name="bounds"> The bounds of the current line. </param>
        /// <returns> true if quad on next line, false if not. </returns>
        private bool IsQuadOnNextLine(Vector3[] arrPos, Bounds bounds)
        {
            for(int i = 0; i < arrPos.Length; ++i)
            {
                // A quad counts as the next line only if every vertex is strictly below the
                // current line's bottom. One vertex at or above that bottom keeps it on the same
                // line.
                if(arrPos[i].y >= bounds.min.y )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary> Creates the bounds. </summary>
        /// <param name="arrPos"> The quad positions. </param>
        /// <returns> The new bounds. </returns>
        private Bounds CreateBounds(Vector3[] arrPos)
        {
            // An empty array returns zero-size bounds. Callers read these as "no line started"
            // through the 0.01 size test.
            if(arrPos.Length <= 0)
            {
                return new Bounds();
            }

            // The bounds start at the first point rather than at a default Bounds, so the origin
            // is never included.
            Bounds bounds = new Bounds(arrPos[0], Vector3.zero );
            for(int i = 1; i < arrPos.Length; ++i)
            {
                bounds.Encapsulate(arrPos[i]);
            }
            return bounds;
        }

        /// <summary> Executes the 'populate mesh' action. </summary>
        /// <param name="vertexHelper"> The vertex helper. </param>
        protected override void OnPopulateMesh(VertexHelper vertexHelper)
        {
            // The base class builds the mesh from the display string, where links are replaced by
            // colour tags. The markup is then restored so the text property still holds the links.
            string orgText = m_Text;
            m_Text = FormatOutputText ();
            base.OnPopulateMesh( vertexHelper );
            m_Text = orgText;

            // Index ranges treat every character of the formatted string, tag characters included,
            // as one quad of 4 vertices.
            UIVertex v = new UIVertex();
            Vector3[] arrQuad = new Vector3[4];
            foreach(HyperlinkData data in m_hyperlinksData)
            {
                data.boxes.Clear();
                // Skips links that start beyond the generated vertices, for example text cut off
                // by overflow.
                if( data.startIndex >= vertexHelper.currentVertCount)
                    continue;

                string s = data.name;
                vertexHelper.PopulateUIVertex( ref v, data.startIndex );
                // Zero size means no line box is open yet.
                Bounds cumulativeBounds = new Bounds(Vector3.zero, Vector3.zero);
                for( var i = data.startIndex; i < data.endIndex; i += 4 )
                {
                    if ( i >= vertexHelper.currentVertCount )
                    {
                        break;
                    }

                    for(int j = 0; j < 4; ++j)
                    {
                        vertexHelper.PopulateUIVertex( ref v, i + j );
                        arrQuad[j] = v.position;
                    }

                    // Until the open box has real size (the first quad, or only degenerate quads
                    // so far), a new box starts from this quad.
                    if(cumulativeBounds.size.magnitude <= 0.01f)
                    {
                        cumulativeBounds = CreateBounds(arrQuad);
                        continue;
                    }

                    // Dropping below the line closes the current box and starts a new one, so a
                    // link that wraps gets one box per line.
                    if(IsQuadOnNextLine(arrQuad, cumulativeBounds))
                    {
                        // create an underline
                        if(cumulativeBounds.size.magnitude > 0.01f)
                        {
                            Rect rect = new Rect( cumulativeBounds.min, cumulativeBounds.size );
                            data.boxes.Add( rect );
                        }
                        cumulativeBounds = CreateBounds(arrQuad);

                    }
                    else
                    {
                        AddQuadToBounds(arrQuad, ref cumulativeBounds);
                    }
                }
                // Closes the box for the link's last line.
                if( cumulativeBounds.size.magnitude > 0.01f)
                {
                    Rect rect = new Rect( cumulativeBounds.min, cumulativeBounds.size );
                    data.boxes.Add( rect );
                }
                foreach (Rect rect in data.boxes)
                {
                    s +="[" + rect.min + "->" + rect.max + "|" + rect.center + ": " + rect.size + "]; ";
                }
                Debug.Log (s);
            }

            // Underlines are recreated after every mesh rebuild, because box positions change with
            // layout.
            StartCoroutine(CoCreateBoxes());
        }

        /// <summary> Formatted text for output. </summary>
        /// <returns> The formatted output. </returns>
        protected string FormatOutputText()
        {
            // The builder is static and shared by all HyperText instances. It is reset at the
            // start of each call.
            m_hyperlinksData.Clear();
            s_TextBuilder.Length = 0;
            int indexText = 0;
            fixedString = text;
            int hyperlinkIndex = 0;

            // Find all the hyperlinks that need to be replaced.
            Match match = s_hyperlinkRegexFormat.Match( fixedString );

            // In the case that we should populate hyperlink data, we can clear out the data here.
            if (textFragments == null)
            {
                textFragments = new List<TextFragment>();
            }
            else
            {
                textFragments.Clear();
            }

            int currentIndexInText = 0;

            string originalText = string.Empty;
            string hyperlinkText = string.Empty;
            string alternateText = string.Empty;
            int startIndexInText = 0;
            int length = 0;

            // The href must be non-empty with no whitespace or '>'. Link text is matched lazily,
            // so each link ends at the first </a>. Singleline lets link text span newlines.
            while ( match.Success )
            {
                originalText = match.Groups[0].ToString();
                hyperlinkText = !string.IsNullOrEmpty(match.Groups[1].ToString()) ? match.Groups[1].ToString() : string.Empty;
                alternateText = match.Groups[2].ToString();
                startIndexInText = match.Index;
                length = match.Groups[0].Length;

                TextFragment fragment = CreateTextFragment(originalText, hyperlinkText, alternateText, startIndexInText, length);

                // Populate missing fragments
                if (currentIndexInText < fragment.startIndex)
                {
                    // The plain text between the previous link's end and this link's start becomes
                    // its own fragment.
                    originalText = alternateText = fixedString.Substring(currentIndexInText, fragment.startIndex - currentIndexInText);
                    hyperlinkText = string.Empty;
                    startIndexInText = currentIndexInText;
                    length = originalText.Length;

                    TextFragment textFragment = CreateTextFragment(originalText, hyperlinkText, alternateText, startIndexInText, length);
                    textFragments.Add(textFragment);
                }

                currentIndexInText = fragment.startIndex + fragment.length;

                // Add the new text fragment
                textFragments.Add(fragment);

                // Append the text before the <a> tag.
                s_TextBuilder.Append( fixedString.Substring( indexText, match.Index - indexText ) );
                // The default colour produces "<color=#0000FFFF>". The colour tag is appended
                // before the index is taken, so startIndex points at the first character of the
                // link text.
                s_TextBuilder.Append( "<color=#" + ColorUtility.ToHtmlStringRGBA( hyperlinkColor ) + ">" );

                // Record where the alternate text lies in the vertex data.
                if( gatheringHyperlinkData )
                {
                    // Example: builder length 20 and link text length 5 give vertices 80 to 99,
                    // which is 5 quads. Empty link text gives endIndex = startIndex - 1, so no
                    // boxes are built.
                    var data = new HyperlinkData()
                    {
                        startIndex = s_TextBuilder.Length * 4,
                        endIndex = ( s_TextBuilder.Length + match.Groups[2].Length - 1 ) * 4 + 3,
                        name = match.Groups[1].Value
                    };                    
                    m_hyperlinksData.Add( data );
                }
                else
                {
                    if(m_hyperlinksData.Count > 0)
                    {
                        // This path updates existing entries in match order. It assumes the text
                        // still holds as many links as when the data was gathered.
                        m_hyperlinksData[hyperlinkIndex].startIndex = s_TextBuilder.Length * 4;
                        m_hyperlinksData[hyperlinkIndex].endIndex = ( s_TextBuilder.Length + match.Groups[2].Length - 1 ) * 4 + 3;
                        hyperlinkIndex++;
                    }
                }

                s_TextBuilder.Append( match.Groups[2].Value );
                s_TextBuilder.Append( "</color>" );

                // The next plain-text copy starts right after this link's closing tag.
                indexText = match.Index + match.Length;
                match = match.NextMatch();
            }

            // Populate the remaining fragment
            if (currentIndexInText < fixedString.Length)
            {
                originalText = alternateText = fixedString.Substring(currentIndexInText, fixedString.Length - currentIndexInText);
                hyperlinkText = string.Empty;
                startIndexInText = currentIndexInText;
                length = originalText.Length;

                TextFragment fragment = CreateTextFragment(originalText, hyperlinkText, alternateText, startIndexInText, length);
                textFragments.Add(fragment);
            }

            // Appends the text after the last link, or the whole text when there are no links.
            s_TextBuilder.Append( fixedString.Substring( indexText, fixedString.Length - indexText ) );
            return s_TextBuilder.ToString();
        }

        /// <summary> Creates the text fragment. </summary>
        /// <param name="originalText"> The original text. </param>
        /// <param name="hyperlinkText"> The hyperlink text. </param>
        /// <param name="alternateText"> The alternate text. </param>
        /// <param name="startIndex"> Zero-based index of the start. </param>
        /// <param name="length"> The length. </param>
        /// <returns> The new text fragment. </returns>
        private TextFragment CreateTextFragment(string originalText, string hyperlinkText, string alternateText, int startIndex, int length)
        {
            TextFragment fragment = new TextFragment();
            fragment.originalText = originalText;
            fragment.hyperlink = hyperlinkText;
            fragment.alternateText = alternateText;
            fragment.startIndex = startIndex;
            fragment.length = length;
            return fragment;
        }
        /// <summary> Resets the hyperlinks data. Data that holds where text is.</summary>
        private void ResetHyperlinksData()
        {
            // Storing the current text stops Update from resetting again until the text changes.
            previousText = text;
            gatheringHyperlinkData = true;
        }
    }
}
