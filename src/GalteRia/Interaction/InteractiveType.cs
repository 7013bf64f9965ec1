/*
 * Enumerations describing interactive objects: their kind, move mode, switch appearance, value
 * representation and switch behaviour. Three of them are marked Serializable for Unity.
 */
namespace GalteRia.Interaction
{
	public enum InteractiveType
	{
		None,
		Rotatable,
		Moveable,
		Clickable,
		Editable
	}

	public enum MoveType
	{
		Incremental,
		Absolute
	}

	[System.Serializable]
	public enum SwitchAppearance
	{
		TRANSLATE,
		TILT
	}

	[System.Serializable]
	public enum ValueType
	{
		ABSOLUTE,
		NORMALIZED,
		SPLITTED_NORMALIZED
	}

	[System.Serializable]
	public enum SwitchType
	{
		TRIGGER,
		TOGGLE,
		TRIGGER_AND_HOLD
	}
}
