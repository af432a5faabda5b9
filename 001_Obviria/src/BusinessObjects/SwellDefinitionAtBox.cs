/*
 * Builds boundary swell conditions for a bounding box, either uniform or reduced near land. The
 * constant variant uses 21 points per side, so 20 are stored on each. The land variant copies the
 * point layout of a distance grid. It lowers each point's swell height according to how close land
 * is, scaled by the influence at minimum distance. IsValid then checks the initial definition and
 * every boundary point.
 */
using Obviria.Core;
using ReefExplorer;

namespace Obviria.BusinessObjects
{
	public class SwellDefinitionAtBox: ConditionsAtBoundary<SwellDefinition>
	{
		public SwellDefinition InitialSwellDefinition { get; private set; }

		private SwellDefinitionAtBox(BoundingBox boundingBox, SwellDefinition initialSwellDefinition) : base(boundingBox, 21, initialSwellDefinition)
		{
			InitialSwellDefinition = initialSwellDefinition;
			for (var i = 0; i < NumberOfPointsPerSide - 1; i++)
			{
				SetValue(Side.Top, i, initialSwellDefinition);
				SetValue(Side.Right, i, initialSwellDefinition);
				SetValue(Side.Bottom, i, initialSwellDefinition);
				SetValue(Side.Left, i, initialSwellDefinition);
			}
		}

		private SwellDefinitionAtBox(BoundingBox boundingBox, int numberOfPointsPerSide, SwellDefinition swellDefinition):base(boundingBox, numberOfPointsPerSide, swellDefinition)
		{
			InitialSwellDefinition = swellDefinition;
		}

		public static SwellDefinitionAtBox CreateFromConstantSwellDefinition(BoundingBox boundingBox, SwellDefinition swellDefinition)
		{
			return new SwellDefinitionAtBox(boundingBox, swellDefinition);
		}

		public static SwellDefinitionAtBox CreateFromLandDistanceConditionAtBoundary(
			ConditionsAtBoundary<Distance> distanceConditionsAtBoundary, SwellDefinition swellDefinition,
			Distance maxDistance, Percent influenceAtMinDistance)
		{
			var target = new SwellDefinitionAtBox(distanceConditionsAtBoundary.BoundingBox,
				distanceConditionsAtBoundary.NumberOfPointsPerSide, swellDefinition);

			for (int sideInt = 0; sideInt < 4; sideInt++)
			{
				var side = (Side) sideInt;
				for (int index = 0; index < target.NumberOfPointsPerSide - 1; index++)
				{
					var distance = distanceConditionsAtBoundary.GetValue(side, index);

					Percent influencePercentForThisPoint;
					// An empty distance counts as no land influence.
					if (distance.IsEmpty)
					{
						influencePercentForThisPoint = Percent.Zero;
					}
					else
					{
						// Influence falls linearly with distance: a point 2 km away with a 10 km
						// maxDistance gets 1 - 0.2 = 0.8 before Threadhold0100 is applied.
						influencePercentForThisPoint = Percent.FromPercent01(1 - (distance / maxDistance));
						influencePercentForThisPoint = influencePercentForThisPoint.Threadhold0100();
					}

					// The land share is scaled by influenceAtMinDistance, then inverted into the
					// sea share, which multiplies the original height. Only the height differs in
					// the clone.
					Percent finaleInfluenceOfLand = influencePercentForThisPoint * influenceAtMinDistance;

					Percent finaleInfluenceOfSea = finaleInfluenceOfLand.Invert();

					var reducedStrength = swellDefinition.Height * (float) finaleInfluenceOfSea.Percent01;

					var reducedSwellDefinition = swellDefinition.CloneAndSetHeight(reducedStrength);

					target.SetValue(side, index, reducedSwellDefinition);
				}
			}

			return target;
		}

		public bool IsValid()
		{
			var valid = true;
			// The checks do not stop at the first failure, so every point is examined. An empty
			// position or an invalid definition makes the result false.
			if (!InitialSwellDefinition.CheckValidity(out string error)) valid = false;
			foreach (var valueTuple in GetAllValuesFromAllSidesClockwise())
			{
				if (valueTuple.Item1.IsEmpty) valid = false;
				if (!valueTuple.Item2.CheckValidity(out error)) valid = false;
			}

			return valid;
		}
	}
}
