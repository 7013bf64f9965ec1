using GalteRia.Common.Scripts;
using UnityEngine;
using System.Timers;


namespace GalteRia.MarineParts
{
	/// <summary>
	/// Runs a buoy light pattern each frame at night and syncs the night flag with other
	/// controllers by message.
	/// </summary>
	public class FireLightController : MonoBehaviour
	{
		[Tooltip("Is true when light should be run")]
		public bool isNight = true;
		private Timer timer;

		// Das Kennzeichnungsnummer nach Feuerart und Gruppenaufblinken wird hinter X_ angezeigt
		public FireLightType FeuerArt_X;
		[Range(1, 12)]
		public int Gruppen_X = 1;

		// Das Kennzeichnungsnummer nach Feuerart und Gruppenaufblinken wird hinter Y_ angezeigt
		public bool Hat_Y_Gruppe;
		public FireLightType FeuerArt_Y;
		[Range(1, 12)]
		public int Gruppen_Y = 1;

		public FireLightColor Color_X;
		public FireLightColor Color_Y;

		[Range(0.25f, 0.75f)]
		public float XYWiederkehrVerschiebung = .5f;

		public float Wiederkehr;
		private FireLightProcessor fireLightProcessor;
		public FireLightProcessor FireLightProcessor => fireLightProcessor;

		// is night       => is true switch light on
		// is not night   => is false switch light off
		private bool isNight_;

		/// <summary>
		/// Changes are broadcast and also sent to this controller's lamps; the equality check stops
		/// a broadcast from bouncing back without end.
		/// </summary>
		public bool IsNight
		{
			get { return isNight_; }
			set
			{
				if (value != isNight_)
				{
					isNight_ = value;
					isNight = value;
					EventAggregator.SendMsg(nameof(ChangeFireLightStatus), isNight_);
					fireLightProcessor.ChangeFireLightStatus(isNight_);
				}
			}
		}

		void Awake()
		{
			fireLightProcessor = new FireLightProcessor();
		}

		void Start()
		{
			EventAggregator.GenericCall += OnGenericCall;
		}

		// A destroyed controller leaves the static event, so later broadcasts no longer reach it.
		void OnDestroy()
		{
			EventAggregator.GenericCall -= OnGenericCall;
		}

		private void OnGenericCall(string methodName, object arg)
		{
			if (methodName.Equals(nameof(ChangeFireLightStatus)))
			{
				IsNight = (bool)arg;
			}
		}

		/// <summary>
		/// Receiver of the "ChangeFireLightStatus" message that Sun broadcasts and
		/// EventAggregatorClient re-sends by SendMessage.
		/// </summary>
		public void ChangeFireLightStatus(bool isNight)
		{
			IsNight = isNight;
		}

		void Update()
		{
			// Applies changes made to the inspector field through the property, so they are
			// broadcast too.
			if (IsNight != isNight)
			{
				IsNight = isNight;
			}

			if (isNight)
			{
				fireLightProcessor.Update(
					Wiederkehr,
					Hat_Y_Gruppe,
					XYWiederkehrVerschiebung,
					FeuerArt_X,
					Gruppen_X,
					Color_X,
					FeuerArt_Y,
					Gruppen_Y,
					Color_Y);
			}
		}
	}
}
