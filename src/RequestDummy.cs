using System.Collections;
using UnityEngine;

/// <summary>
/// A request that reaches no server: it succeeds with an empty payload after the given wait (or
/// the next frame), so code without the server part goes through the same callbacks.
/// </summary>
public class RequestDummy : RequestBase
{
    float waitSeconds;

    public RequestDummy(RequestManager _manager, float _waitSeconds = 0f) : base(_manager)
    {
        waitSeconds = _waitSeconds;
    }

    public override IEnumerator Process()
    {
        if (waitSeconds > 0f)
        {
            yield return new WaitForSeconds(waitSeconds);
        }
        else
        {
            yield return null;
        }
        responseCode = 200;
        succeeded = true;
        isDone = true;
    }
}
