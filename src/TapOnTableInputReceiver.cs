/*
 * Shows a tap effect where the table is pressed or dragged. It registers with the input manager
 * while enabled; on down or drag input it moves the holder to the input position and reactivates a
 * single effect instance, creating it on first use and destroying it along with this component.
 * Every input is then passed on to the base handler.
 */
using UnityEngine;

public class TapOnTableInputReceiver : Gfx2DInputReceiver
{	
	public GameObject tapOnTableFXPrefab;
	public Gfx2DRect tapOnTableHolder;

	private Gfx2DRect tapOnScreenObj;
	
	void OnEnable()
	{
		Gfx2DInputManager.RegisterInputReceiver(this);
	}
	
	void OnDisable()
	{
		Gfx2DInputManager.UnregisterInputReceiver(this);
	}
	
	void Update()
	{
	}
	
	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		Camera cameraRender = UICamera.Instance.GetComponent<Camera>();
		Vector2 wsPos = cameraRender.ScreenToWorldPoint(canvasPosition);

		switch(inputType) {
			case Gfx2DInputTypeEnum.down:
			case Gfx2DInputTypeEnum.drag:
				OnTableTapped(canvasPosition);
				break;
			default:
				break;
		}

		return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
	}
	
	public void OnTableTapped(Vector2 canvasPosition) {
		if(tapOnScreenObj == null) {
			// Instantiate
			tapOnScreenObj = Instantiate(tapOnTableFXPrefab).GetComponent<Gfx2DRect>();
			tapOnScreenObj.transform.SetParent(tapOnTableHolder.transform);
		}

		// Turning the instance off and then on runs its enable logic again for each tap.
		tapOnScreenObj.gameObject.SetActive(false);
		tapOnTableHolder.position = canvasPosition;
		tapOnScreenObj.gameObject.SetActive(true);
		tapOnTableHolder.RefreshLayout(false);
	}
	
	void OnDestroy() {
		if(tapOnScreenObj != null) {
			Util.Destroy(tapOnScreenObj.gameObject);
			tapOnScreenObj = null;
		}
	}
}
