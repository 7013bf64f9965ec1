/*
 * Runs the timing of a navigation-light flash pattern each frame and raises FireLightStatusChanged
 * with the current on/off state. Update splits the period between the X group and an optional Y
 * group and runs them one after the other. It uses done_x and done_y to remember across frames
 * which round has finished. Every pattern goes through ProcessFlash or Occulting, which step
 * currentProcessedGruppe from a wait phase (0) through groups 1..n, with LightOnOff timing each
 * phase on one stopwatch. The two groups can share this state because each round ends with
 * currentProcessedGruppe back at 0 and the stopwatch stopped.
 */
using GalteRia.Common.Scripts;
using System;
using System.Diagnostics;

namespace GalteRia.MarineParts
{
	public class FireLightProcessor
	{
		private int currentProcessedGruppe;
		private int lightOnOffCyclesCounter;
		private Stopwatch stopwatch = new Stopwatch();
		private Stopwatch lightOnOffStopwatch = new Stopwatch();
		private FireLightGruppeType currentGruppenType;
		private FireLightColor currentFireLightColor;

		public event EventHandler<FireLightControllerEventArgs> FireLightStatusChanged;

		/// <summary>
		/// Die Aufruffrequenz dieser Methode entspricht der Framerate.
		/// </summary>
		/// <param name="wiederkehr"></param>
		/// <param name="hat_Y_Gruppe"></param>
		/// <param name="xyWiederkehrVerschiebung"></param>
		public void Update(
			float wiederkehr,
			bool hat_Y_Gruppe,
			float xyWiederkehrVerschiebung,
			FireLightType fireLightType_X,
			int gruppen_X,
			FireLightColor color_X,
			FireLightType fireLightType_Y,
			int gruppen_Y,
			FireLightColor color_Y)
		{
			var wiederkehr_x = wiederkehr;
			var wiederkehr_y = 0f;
			if (hat_Y_Gruppe)
			{
				// Example: a 10 s period with shift 0.5 gives X 5 s and Y 5 s. Without a Y group,
				// X gets the whole period.
				wiederkehr_x = wiederkehr * xyWiederkehrVerschiebung;
				wiederkehr_y = wiederkehr - wiederkehr_x;
			}
			if (!done_x)
			{
				done_x = ProcessFireType(FireLightGruppeType.X, fireLightType_X, wiederkehr_x, gruppen_X, color_X);
			}
			// Y starts only after X has finished a round, and both flags reset together when Y
			// finishes.
			if (done_x && hat_Y_Gruppe)
			{
				done_y = ProcessFireType(FireLightGruppeType.Y, fireLightType_Y, wiederkehr_y, gruppen_Y, color_Y);
				if (done_y)
				{
					done_x = false;
					done_y = false;
				}
			}
			if (done_x && !hat_Y_Gruppe)
			{
				done_x = false;
			}
		}

		private bool done_x = false;
		private bool done_y = false;

		/// <summary>
		/// The event carries the group and color of the last processed round; before any round has
		/// run, these are their default values.
		/// </summary>
		public void ChangeFireLightStatus(bool isLightOn)
		{
			RaiseFireLightStatusChanged(isLightOn);
		}

		/// <summary>
		/// Each type reports the end of its round, so the Y group runs after it; Mo does nothing.
		/// </summary>
		private bool ProcessFireType(FireLightGruppeType gruppenType, FireLightType feuerArt, float wiederkehr, int gruppen, FireLightColor fireLightColor)
		{
			currentGruppenType = gruppenType;
			currentFireLightColor = fireLightColor;
			bool doneFireLightType = false;
			switch (feuerArt)
			{
				case FireLightType.F:
					doneFireLightType = Fixed();
					break;
				case FireLightType.Iso:
					doneFireLightType = Isophase(wiederkehr);
					break;
				case FireLightType.Fl:
					doneFireLightType = Flash(wiederkehr, gruppen);
					break;
				case FireLightType.LFl:
					doneFireLightType = LongFlash(wiederkehr, gruppen);
					break;
				case FireLightType.Oc:
					doneFireLightType = Occulting(wiederkehr, gruppen);
					break;
				case FireLightType.Q:
					doneFireLightType = Quick(wiederkehr, gruppen);
					break;
				case FireLightType.IQ:
					doneFireLightType = InterruptedQuick(wiederkehr);
					break;
				case FireLightType.VQ:
					doneFireLightType = VeryQuick(wiederkehr, gruppen);
					break;
				case FireLightType.Mo:
					break;
			}

			return doneFireLightType;
		}

		private bool Fixed()
		{
			// Keine Wiederkehr angegeben, deshalb 1 Sekunde 
			return ProcessFlash(1f, 1, 1000, 0);
		}

		private bool Isophase(float wiederkehr)
		{
			// 50% Intensität, 50% Pause
			int onOffTime = (int)(wiederkehr * 1000) / 2;
			// Example: a 4 s period gives 2000 ms on and 2000 ms off, which leaves a wait of 0
			// that finishes at once.
			return ProcessFlash(wiederkehr, 1, onOffTime, onOffTime);
		}

		private bool Flash(float wiederkehr, int gruppen)
		{
			int onTime = 1000;
			int offTime = 800;
			return ProcessFlash(wiederkehr, gruppen, onTime, offTime);
		}

		private bool LongFlash(float wiederkehr, int gruppen)
		{
			int onTime = 2500;
			int offTime = 800;
			return ProcessFlash(wiederkehr, gruppen, onTime, offTime);
		}

		private bool Occulting(float wiederkehr, int gruppen)
		{
			bool doneFlash = false;
			int onTime = 1200;
			int offTime = 800;

			if (!stopwatch.IsRunning)
			{
				stopwatch.Start();
			}

			// laufzeit 0 => warten
			if (currentProcessedGruppe == 0)
			{
				// Unlike in ProcessFlash, the light stays on during this wait phase. A 10 s period
				// with 2 groups gives 10000 − 1000 − 2 × 2000 = 5000 ms lit before the groups
				// start.
				currentProcessedGruppe = LightOnOff((int)(wiederkehr * 1000) - 1000 - (gruppen * (onTime + offTime)), 0, 1);
			}

			// für jede Gruppe ein onOffTime, Abbruch der Runde bei currentGruppe == gruppen + 1
			if (currentProcessedGruppe >= 1 && currentProcessedGruppe <= gruppen)
			{
				currentProcessedGruppe = LightOnOff(onTime, offTime, gruppen) + 1;
			}

			if (currentProcessedGruppe == gruppen + 1)
			{
				// Runde fertig, Runde neu (re)starten
				currentProcessedGruppe = 0;
				doneFlash = true;
				stopwatch.Restart();
			}

			return doneFlash;
		}

		private bool Quick(float wiederkehr, int gruppen)
		{
			int onOffTime = 500;

			return ProcessFlash(wiederkehr, gruppen, onOffTime, onOffTime);
		}

		private bool VeryQuick(float wiederkehr, int gruppen)
		{
			int onOffTime = 250;

			return ProcessFlash(wiederkehr, gruppen, onOffTime, onOffTime);
		}

		private bool InterruptedQuick(float wiederkehr)
		{
			int onTime = 500;
			int offTime = 500;
			// The period is truncated, then divided as an integer; for example, 15 s gives 7
			// groups.
			int gruppen = (int)wiederkehr / 2;

			return ProcessFlash(wiederkehr, gruppen, onTime, offTime);
		}

		private bool ProcessFlash(float wiederkehr, int gruppen, int lightOnTime, int lightOffTime)
		{
			bool doneFlash = false;

			if (!stopwatch.IsRunning)
			{
				stopwatch.Start();
			}

			// laufzeit 0 => warten
			if (currentProcessedGruppe == 0)
			{
				// The dark wait fills the rest of the period. Flash with 10 s and 3 groups waits
				// 10000 − 3 × 1800 = 4600 ms, then flashes 3 × (1000 on, 800 off).
				currentProcessedGruppe = LightOnOff(0, (int)(wiederkehr * 1000) - (gruppen * (lightOnTime + lightOffTime)), 1);
			}

			// für jede Gruppe ein onTime, Abbruch der Runde bei currentGruppe == gruppen + 1
			if (currentProcessedGruppe >= 1 && currentProcessedGruppe <= gruppen)
			{
				// LightOnOff returns the number of completed cycles, so adding 1 gives the current
				// group. The value reaches gruppen + 1 after the last cycle.
				currentProcessedGruppe = LightOnOff(lightOnTime, lightOffTime, gruppen) + 1;
			}

			if (currentProcessedGruppe == gruppen + 1)
			{
				// Runde fertig, Runde neu (re)starten
				currentProcessedGruppe = 0;
				doneFlash = true;
				stopwatch.Restart();
			}

			return doneFlash;
		}

		private int LightOnOff(int onTimeMs, int offTimeMs, int cycles)
		{
			// Starting the stopwatch also resets the counter, so each phase counts its cycles from
			// 0.
			if (!lightOnOffStopwatch.IsRunning)
			{
				lightOnOffStopwatch.Start();
				lightOnOffCyclesCounter = 0;
			}

			// A phase with offTimeMs 0, as in Fixed, raises no off event after its on time.
			if (lightOnOffStopwatch.ElapsedMilliseconds < onTimeMs)
			{
				// define if light is On or Off
				RaiseFireLightStatusChanged(true);
			}
			else if (offTimeMs > 0)
			{
				// define if light is On or Off
				RaiseFireLightStatusChanged(false);
			}

			if (lightOnOffStopwatch.ElapsedMilliseconds >= (onTimeMs + offTimeMs))
			{
				// After the last cycle, the stopwatch is stopped rather than restarted, so the
				// next call starts a new phase.
				if (cycles > lightOnOffCyclesCounter)
				{
					lightOnOffStopwatch.Restart();
					lightOnOffCyclesCounter++;
				}
				if (cycles <= lightOnOffCyclesCounter)
				{
					lightOnOffStopwatch.Stop();
				}
			}

			return lightOnOffCyclesCounter;
		}

		private void RaiseFireLightStatusChanged(bool isLightOn)
		{
			FireLightStatusChanged?.Invoke(this, new FireLightControllerEventArgs(isLightOn, currentGruppenType, currentFireLightColor));
		}
	}
}
