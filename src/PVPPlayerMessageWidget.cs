/*
 * Plays queued player messages one at a time. FixedUpdate takes the oldest message whenever the
 * object is active in the hierarchy and no animation is running, shows it in the child text in
 * black and green and fires startAnim. MessageAnimationEnded hides the text and clears the busy
 * flag so the next message can start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PVPPlayerMessageWidget : MonoBehaviour
{
    public UnityEvent startAnim;

    Gfx2DMesh_Text lineText;
    bool bIsInAnim;
    List<string> messageQueue;

    public void AddMessageToQueue(string sMsg)
    {
        messageQueue.Add(sMsg);
    }

    void Awake()
    {
        lineText = GetComponentInChildren<Gfx2DMesh_Text>();
        // The queue exists only after Awake, so adding a message before then finds it null.
        messageQueue = new List<string>();
    }

    public void ClearMessageQueue()
    {
        messageQueue.Clear();
    }

    void FixedUpdate()
    {
        if(gameObject.activeInHierarchy == true && !bIsInAnim && messageQueue.Count > 0)
        {
            SetTextAndActivateAnim(messageQueue[0]);
            messageQueue.RemoveAt(0);
        }
    }

    void Start()
    {
        bIsInAnim = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetTextAndActivateAnim(string sText)
    {
        lineText.gameObject.SetActive(true);
        lineText.SetText(sText);
        lineText.SetColors(Color.black, Color.green, Color.green);
        lineText.OnRefresh();
        bIsInAnim = true;
        startAnim.Invoke();
    }

    public void MessageAnimationEnded()
    {
        lineText.gameObject.SetActive(false);
        bIsInAnim = false;
    }
}
