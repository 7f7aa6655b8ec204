/*
 * Writes an FPS readout each frame: an instant value from the last frame time and a mean over a
 * 30-frame ring buffer.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour {
	
	public Gfx2DMesh_Text fpsText;
	public Gfx2DMesh_Text userIdText; // Just after fps text

	const int targetFramerate = 60;
	
	double[] fpsBuffer;
	int fpsIndex;
	
	void Awake() {
		SystemSettings.SetTargetFPS();

		fpsBuffer = new double[30];
		for(int i=0; i < fpsBuffer.Length; ++i) {
			fpsBuffer[i] = targetFramerate;
		}
		fpsIndex = 0;
	}
	
	string GetFPSString() {
		
		// A good way:
		string text = "I:";
		double delta = Time.deltaTime;
		// The clamp keeps a zero delta from dividing by zero.
		if(delta < 0.000001) {
			delta = 0.000001;
		}
		double instantFps = 1 / delta;
		text += (int)instantFps;
		text += " ";
		
		// A better way:
		text += "M";
		double averageFrameTime = 0;
		for(int i=0; i < fpsBuffer.Length; ++i) {
			averageFrameTime += fpsBuffer[i];
		}
		averageFrameTime /= fpsBuffer.Length;
		// For example, thirty frames of 0.02 s average 0.02, giving (int)(0.001 + 50) = 50; the
		// small bias keeps a near-exact quotient from truncating one lower.
		text += (int)(0.001 + 1.0/averageFrameTime);

		return text;
	}
	
	void Update() {
		if(this.isActiveAndEnabled) {
			fpsBuffer[fpsIndex] = Time.deltaTime;
			fpsIndex = (fpsIndex + 1) % fpsBuffer.Length;
			fpsText.SetText(GetFPSString());
		}
	}
}
