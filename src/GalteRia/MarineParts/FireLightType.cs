/*
 * Enumerations configuring a navigation light. Its character uses the standard nautical
 * abbreviations for fixed, isophase, flash, long flash, occulting, quick, interrupted quick, very
 * quick and Morse lights. Further enumerations set its colour and whether it serves the X group,
 * the Y group or both. Tooltip attributes give English and German names, which are shown in the
 * Unity inspector.
 */
using UnityEngine;

namespace GalteRia.MarineParts
{
    [System.Serializable]
    public enum FireLightType
    {
        [Tooltip("Fixed Festfeuer")]
        F,
        [Tooltip("Isophase Gleichtaktfeuer")]
        Iso,
        [Tooltip("Flash Blitzfeuer")]
        Fl,
        [Tooltip("Long Flash Blinkfeuer")]
        LFl,
        [Tooltip("Occulting Unterbrochenes Feuer")]
        Oc,
        [Tooltip("Quick Funkelfeuer")]
        Q,
        [Tooltip("Interrupted Quick Unterbrochenes Funkelfeuer")]
        IQ,
        [Tooltip("Very Quick Schnelles Funkelfeuer")]
        VQ,
        [Tooltip("Morse Unterbrochenes Mordezeichen mit Zusatz Horn")]
        Mo
    }

    [System.Serializable]
    public enum FireLightColor
    {
        White,
        Green,
        Red,
        Yellow
    }

    [System.Serializable]
    public enum FireLightGruppeType
    {
        [Tooltip("Use it as X Gruppe light only")]
        X,
        [Tooltip("Use it as Y Gruppe light only")]
        Y,
        [Tooltip("Use it for X and Y Gruppe light")]
        X_Y
    }
}
