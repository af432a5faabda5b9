/*
 * Holds one surf zone record: an integer FID, the FID of its default surf spot, a name and a
 * bounding box. The integer constants give fixed FID values for known zones, and only FID and Name
 * carry the MelnerioJSon attribute.
 */
using Obviria.Core;

namespace Obviria.BusinessObjects;

public class SurfZone
{
	public const int FranceAtlantique = 1;
	public const int FranceMed = 2;
	public const int WorldClass = 3;
	public const int Unused = 4;
	public const int NormandieManche = 5;
	public const int BretagneNord = 6;
	public const int BretagneSud = 7;
	public const int Vendee = 8;
	public const int Charentes = 9;
	public const int Gironde = 10;
	public const int Landes = 11;
	public const int PaysBasque = 12;
	public const int MediterraneeOuest = 14;
	public const int MediterraneeEst = 16;
	public const int World = 17;

	/// <summary>
	/// FID is marked with both serialization attributes, while Name carries only MelnerioJSon.
	/// </summary>
	[MelnerioJSonOnlyFID]
	[MelnerioJSon]
	public int FID
	{
		get;
		set;
	}

	/// <summary>
	/// Refers to the surf spot by its FID instead of holding the spot object itself.
	/// </summary>
	public int DefaultSurfSpotFID
	{
		get;
		set;
	}

	[MelnerioJSon]
	public string Name
	{
		get;
		set;
	}

	public BoundingBox BoundingBox
	{
		get;
		set;
	}
}
