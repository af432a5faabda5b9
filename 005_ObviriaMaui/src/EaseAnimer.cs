/*
 * Turns the time elapsed since construction into an interpolation coefficient between From and To.
 * Callers invoke OnFrame each frame to refresh Coef01 and then read Position.
 */
using System;
using System.Diagnostics;
using ReefExplorer;

namespace Obviria.Maui;


public class EaseAnimer
{
	public enum EaseType { Linear, EaseInOut };

	EaseType EaseKind { get; set; }
	public Double Coef01 { get; set; }
	public ReefExplorer.Duration Duration { get; set; }

	Stopwatch _SW { get; set; }

	public double From { get; set; }

	public double To { get; set; }

	public EaseAnimer(ReefExplorer.Duration duration, double from, double to, EaseType easeType = EaseType.Linear)
	{
		EaseKind = easeType;
		_SW = Stopwatch.StartNew();
		Duration = duration;
		From = from;
		To = to;
	}

	public void OnFrame()
	{
		double t = (_SW.Elapsed.TotalSeconds / Duration.DurationSeconds);

		switch (EaseKind)
		{
			case EaseType.Linear:
				Coef01 = t;
				break;
			case EaseType.EaseInOut:
				t = Math.Min(1, t);
				// The coefficient follows a quarter sine, so halfway through, t 0.5 gives about
				// 0.707.
				Coef01 = Math.Sin(t * Math.PI / 2);
				break;
		}
	}

	public bool IsFinished => (_SW.Elapsed.TotalSeconds / Duration.DurationSeconds) > 1;

	public Double Position
	{
		get
		{
			// Linear mode leaves Coef01 unclamped, so Position is capped at To here.
			var c = Math.Min(Coef01, 1.0);
			return From + c * (To - From);
		}
	}

}
