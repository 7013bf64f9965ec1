/*
 * Shows one navigation light. It fades the renderer's emission color in or out when the
 * controller's processor reports an on/off state for this light's group. It also scales the object
 * up with distance to the main camera.
 */
using UnityEngine;


namespace GalteRia.MarineParts
{
	public class FireLight : MonoBehaviour
	{
		private bool isOn;
		private Renderer lightRenderer;
		private Color color;
		private float currentFadeIndex;
		private bool isFading;
		[Range(.1f, 20f)]
		public float FadingFactor = 7f;
		[Range(-5f, 20f), Tooltip("Bright the color. -2 => 0.25, -1 => 0.5, 0 => 0, 1 => 1, ...")]
		public float Intensenty = 1f;
		[Range(0, 5f)]
		public float GrowingFactor = 2f;

		public bool IsOn
		{
			get
			{
				return isOn;
			}
			set
			{
				// The processor reports its state on every frame, so only a real change restarts
				// the fade from 0 or 1.
				if (isOn != value)
				{
					isOn = value;
					currentFadeIndex = isOn ? 0 : 1;
					isFading = true;
				}
			}
		}

		public FireLightGruppeType GruppenType = FireLightGruppeType.X_Y;
		public FireLightController FireLightController;
		private Vector3 startLocalScale;

		void Start()
		{
			lightRenderer = GetComponent<Renderer>();
			if (FireLightController != null)
			{
				FireLightController.FireLightProcessor.FireLightStatusChanged += OnFireLightStatusChanged;
			}
			startLocalScale = transform.localScale;
		}

		private void OnFireLightStatusChanged(object sender, FireLightControllerEventArgs e)
		{
			switch (e.FireLightColor)
			{
				case FireLightColor.White:
					color = new Color(1f, 1f, 1f);
					break;
				case FireLightColor.Green:
					color = new Color(0.1f, 1f, 0.1f);
					break;
				case FireLightColor.Red:
					color = new Color(1f, 0.1f, 0.1f);
					break;
				case FireLightColor.Yellow:
					color = new Color(1f, 1f, 0.1f);
					break;
			}
			// An X_Y light follows both groups, while an X or Y light follows only events from its
			// own group.
			if (GruppenType.Equals(FireLightGruppeType.X_Y) || GruppenType.Equals(e.GruppenType))
			{
				IsOn = e.IsLightOn;
			}
		}

		void Update()
		{
			if (isFading)
			{
				if (IsOn)
				{
					// With FadingFactor 7, a fade completes in about 1/7 s.
					currentFadeIndex += FadingFactor * Time.deltaTime;
					if (currentFadeIndex > 1)
					{
						currentFadeIndex = 1;
						isFading = false;
					}
				}
				else
				{
					currentFadeIndex -= FadingFactor * Time.deltaTime;
					if (currentFadeIndex < 0)
					{
						currentFadeIndex = 0;
						isFading = false;
					}
				}
				var colorWithIntensenty = new Color(color.r * currentFadeIndex, color.g * currentFadeIndex, color.b * currentFadeIndex);
				// Renderer.material gives this renderer its own material instance, so other lights
				// keep their own emission.
				lightRenderer.material.SetColor("_EmissionColor", colorWithIntensenty * Intensenty);
			}
			var distance = Camera.main.transform.position - transform.position;
			var cameraDistance = distance.magnitude;
			// Example: GrowingFactor 2 at 500 units gives 1 + 2 × 500 / 1000 = 2, which is double
			// the start scale.
			var cameraFactor = 1f + GrowingFactor * cameraDistance / 1000f;

			transform.localScale = startLocalScale * cameraFactor;
		}
	}
}
