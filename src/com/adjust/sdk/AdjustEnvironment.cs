/*
 * Two environment codes: Sandbox is zero and so the default, and Production is one.
 */
namespace com.adjust.sdk {

	public enum AdjustEnvironment {
		Sandbox = 0,
		Production = 1
	};
}
