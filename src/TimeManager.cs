/*
 * Static clock helpers over DateTime.UtcNow, each in a different unit or epoch; the instance hooks
 * are empty.
 */
using System;

using UnityEngine;

////////////////////////////////////////////////////////////////////////////////////

public class TimeManager : GenericComponent, IManager
{
    ////////////////////////////////////////////////////////////////////////////////////

    public TimeManager()
    {
    }

    ////////////////////////////////////////////////////////////////////////////////////

    static public double UtcTime
    {
        get 
		{ 
			DateTime time = DateTime.UtcNow;
			long seconds = time.Ticks; 
			long sc = seconds / TimeSpan.TicksPerSecond;
			// Ticks count 100-nanosecond steps from the start of DateTime's range, so this gives
			// fractional seconds since that point.
			return seconds/(double)TimeSpan.TicksPerSecond; 
		}
    }

    static public float UtcTimeF
    {
        get 
        { 
			// At this magnitude a float's neighbouring values lie 4096 seconds apart, so the
			// result moves in coarse steps.
			return (float)UtcTime;
        }
    }

    static public int EpochTime
    {
        get
        {
			DateTime unIxEpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Whole seconds since the Unix epoch, truncated toward zero by the int cast.
			int t = (int)(DateTime.UtcNow - unIxEpochStart).TotalSeconds;
			return t;
        }
    }
		

	static public long WindowsTimeMillis {
		get {
			// File time counts 100-nanosecond steps from the Windows file-time epoch, so dividing
			// by 10000 gives milliseconds.
			return DateTime.UtcNow.ToFileTimeUtc () / 10000;
		}
	}

    // member functions //////////////////////////////////

    public void OnInit()
    {
    }

    public void OnPostInit()
    {
    }
}

////////////////////////////////////////////////////////////////////////////////////
