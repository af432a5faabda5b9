/*
 * Names colour palettes as enum values numbered from zero in declaration order, Thermal first.
 */
namespace Obviria.GenDrawing
{
	public enum PaletteKind
	{
		Thermal,
		Haline,
		Solar,
		Ice,
		Gray,
		Oxy,
		Deep,
		Dense,
		Algae,
		Matter,
		Turbid,
		Speed,
		Amp,
		Tempo,
		Rain,
		Phase,
		Topo,
		Balance,
		Delta,
		Curl,
		Diff,
		Tarn,
		Blue,
		LegacyWave,
		NOAADepth,
		RedToBlue,
		Rainbow,
		LegacyGray,
		Jaune_Rouge_Noir,
	}
}
