/// <summary>
/// Asset bundle categories NORMAL, RETINA and LANGUAGE, numbered 0 to 2.
/// </summary>
public enum EAssetBundleType
{
	NORMAL,
	RETINA,
	LANGUAGE,
}
