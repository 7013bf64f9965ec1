/*
 * Immutable event data telling listening lights whether to be on, which flash group sent the
 * state, and that group's color.
 */
using System;

namespace GalteRia.MarineParts
{
	public class FireLightControllerEventArgs : EventArgs
	{
		public FireLightControllerEventArgs(bool isLightOn, FireLightGruppeType gruppenType, FireLightColor fireLightColor)
		{
			IsLightOn = isLightOn;
			GruppenType = gruppenType;
			FireLightColor = fireLightColor;
		}

		public bool IsLightOn { get; }
		public FireLightGruppeType GruppenType { get; }
		public FireLightColor FireLightColor { get; }
	}
}
