using System.Diagnostics;
using Obviria.Core;

using Obviria.Core.Data;


#if ANDROID
using Android.Graphics;
using Android.Renderscripts;
#endif


namespace Obviria.Maui;

public class MomentumManager
{
	/// <summary>
	/// Simulation de l'inertie d'un Gesture pan.
	/// </summary>
	/// <remarks>
	///La vélocité est mise à jour à chaque frame selon la connaissance du mouvement du doigt.
	///
	///Une distance BounceSize est affectée à la gestion du mouvement aux limites. Un passage à cette limite ralenti puis inverse la vélocité.
	///</remarks>



	float _FingerDisplacementXSincePanStart = NO_X;
	float _PreviousFingerDisplacementXSincePanStart = NO_X;

	double _Velocity;
	long _PreviousFrameTime;
	Stopwatch _Sw;

	private static float NO_X = -666;
	float _PreviousX;

	public float X { get; set; }
	public MinMax Bounds { get; set; }
	public float BounceSize { get; set; }
	public bool IsQuiet { get; private set; }

	public MomentumManager()
	{
		Bounds = MinMax.Empty;

		_Sw = Stopwatch.StartNew();

		if (!Stopwatch.IsHighResolution)
		{
			System.Diagnostics.Debugger.Break();
		}

		_PreviousFrameTime = _Sw.ElapsedTicks;

		IsQuiet = false;

	}


	public bool IsFingerDown => _FingerDisplacementXSincePanStart != NO_X;

	public void OnPanning(float displacementXSincePanStart)
	{
		Logger.Info($"MomentumManager.OnPanning:        {displacementXSincePanStart:0}");
		_FingerDisplacementXSincePanStart = -1 * displacementXSincePanStart;
	}

	public void OnPanFinished(float displacementXSincePanStart)
	{
		Logger.Info($"MomentumManager.OnPanFinished:    {displacementXSincePanStart:0}");
		_FingerDisplacementXSincePanStart = NO_X;
	}
	public void OnFingerMove(float xFinger)
	{
		Logger.Info($"MomentumManager.OnFingerMove({xFinger:0}");
		_FingerDisplacementXSincePanStart = xFinger;
	}

	static float decelerationconst = 2.5f;

	public float OnFrame()
	{
		var prevVelocity = _Velocity;
		var nowTicks = _Sw.ElapsedTicks;
		var actualTimeSpan = (nowTicks - _PreviousFrameTime) / (double)Stopwatch.Frequency;

		if (actualTimeSpan > 100e-3f) actualTimeSpan = 100e-3f;

		_PreviousFrameTime = nowTicks;

		if (IsFingerDown)
		{
			float fingerDeltaX;

			if (_PreviousFingerDisplacementXSincePanStart == NO_X) fingerDeltaX = _FingerDisplacementXSincePanStart;

			else fingerDeltaX = _FingerDisplacementXSincePanStart - _PreviousFingerDisplacementXSincePanStart;

			_Velocity = fingerDeltaX / actualTimeSpan;

			if (!Bounds.IsEmpty && ((X < Bounds.Min && _Velocity < 0) || X > Bounds.Max && _Velocity > 0))
			{
				var d = X > Bounds.Max ? X - Bounds.Max : Bounds.Min - X;

				if (d < 0) System.Diagnostics.Debugger.Break();

				_Velocity *= 1f - d / BounceSize;
			}
		}
		else
		{
			/*
			 * Contrarie du doigt
			 */
			if (X < Bounds.Min)
			{
				Logger.Info($"MomentumManager : case X<Bounds.Min (X={X:0.0} < Bounds.Min={Bounds.Min:0.0}");
				var overshoot = Bounds.Min - X;
				if (_Velocity >= 0)
				{
					/*
					 * Le HeadRube revient vers la butée , on calcule la durée de cycle par moyenne liée à la distance d'impact à la bute.
					 */

					_Velocity = (BounceSize + overshoot) / 20f / actualTimeSpan;

					float d = (float)(_Velocity * actualTimeSpan);

					Logger.Info($"  Sub case : _Velocity>=0 (_Velocity={_Velocity}).");

					if (X + d > Bounds.Min)
					{
						Logger.Info("  Animation Ends");
						X = Bounds.Min;
						actualTimeSpan = 0;
						_Velocity = 0;
					}
				}
				else
				{
					Logger.Info($"  Sub case : _Velocity<0 (_Velocity={_Velocity})");
					_Velocity += (10 + overshoot / 10f) / actualTimeSpan;
				}
			}
			else if (X > Bounds.Max)
			{
				var overshoot = X - Bounds.Max;
				if (_Velocity < 0)
				{
					_Velocity = -((BounceSize + overshoot) / 20f) / actualTimeSpan;
					float d = (float)(_Velocity * actualTimeSpan);
					if (X + d < Bounds.Max)
					{
						X = Bounds.Max;
						actualTimeSpan = 0;
						_Velocity = 0;
					}
				}
				else
				{
					_Velocity -= (10 + overshoot / 10f) / actualTimeSpan;
				}
			}
			else
			{
				/*
				 * On est entre les bornes
				 * On calcule la décel à appliquer pour l'intervalle de temps écoulé depuis le dernier cycle
				 */
				var velocityDrop = decelerationconst / actualTimeSpan;

				if (velocityDrop > Math.Abs(_Velocity)) _Velocity = 0;
				else if (_Velocity > 0) _Velocity -= velocityDrop;
				else _Velocity += velocityDrop;
			}
		}
		
		float impactX = (float)(_Velocity * actualTimeSpan);
		if (impactX != 0)
		{
			var prevX = X;
			X += impactX;

		}

		_PreviousFingerDisplacementXSincePanStart = _FingerDisplacementXSincePanStart;

		IsQuiet = (X == _PreviousX);
		_PreviousX = X;

		return impactX;
	}

	internal void Cancel()
	{
		_Velocity = 0;
		_FingerDisplacementXSincePanStart = NO_X;
		_PreviousFingerDisplacementXSincePanStart = NO_X;
	}
}
