/*
 * Represents a geographic rectangle as a top-left and bottom-right LatLon, with latitude falling
 * from top to bottom and longitude rising from left to right. Most factories go through
 * CreateFromPositionsAndCheck, which orders the latitudes and unwraps the right longitude so it
 * never sits below the left one. A box crossing the antimeridian is therefore stored with its
 * right edge past SemiWorldLongitude, and IsAntimeridien, Intersects and Contains rely on that to
 * test world-shifted copies. Formatte and TryParse round-trip the four edges as
 * "{left;top;right;bottom}", with all zeros standing for Empty.
 */
using System;
using System.Diagnostics;
using System.Globalization;

using Obviria.Core.Data;

namespace Obviria.Core
{
  [DebuggerDisplay("{ToDebugString()}")]
  public struct BoundingBox
  {
    // the TL and BR coorner
    public LatLon TopLeft { get => _TopLeft; }
    public LatLon BottomRight { get => _BottomRight; }

    public LatLon TopRight { get => new LatLon(_TopLeft.Latitude,_BottomRight.Longitude); }
    public LatLon BottomLeft { get => new LatLon(_BottomRight.Latitude,_TopLeft.Longitude); }
    private LatLon _TopLeft;
    private LatLon _BottomRight;

    // construct from the raw corners
    private BoundingBox(LatLon tl,LatLon br)
    {
      _TopLeft = tl;
      _BottomRight = br;
    }
    public string ToDebugString()
    {
      // The digit count follows the larger span, e.g. a 0.5-degree box gets 4 decimals and factor
      // 10000, so left -1.859645 becomes (int)(-18596.45) = -18596, giving -1.8596; the cast
      // truncates toward zero rather than rounding.
      int numberOfDecimals;
      double latLongDiff = Math.Max(SizeLatitude,SizeLongitude);

      if(latLongDiff > 10)
        numberOfDecimals = 2;
      else if(latLongDiff > 1)
        numberOfDecimals = 3;
      else
        numberOfDecimals = 4;

      double factor= Math.Pow(10,numberOfDecimals);

      double left = (int) (  LeftDegree * factor ) / factor;
      double right = (int) ( RightDegree * factor ) / factor;
      double top = (int) ( TopDegree * factor ) / factor;
      double bot = (int) ( BottomDegree * factor ) / factor;

      return string.Format("left:{0} top:{1} right:{2} bot:{3}" , left,top , right,bot);
    }
    public bool IsEmpty
    {
      get
      {

        // A box counts as empty only when both corners are missing or both report IsEmpty.
        if( _TopLeft == null )
          return true;
        if( _BottomRight == null )
          return true;

        return _TopLeft.IsEmpty && _BottomRight.IsEmpty;
      }
    }
    public static readonly BoundingBox Empty = new BoundingBox(LatLon.Empty,LatLon.Empty);
    /// <summary>
    /// These preset boxes are built directly from their corners, without normalization or swapping.
    /// </summary>
    public static readonly BoundingBox CapbretonToSaintJean = new BoundingBox(new LatLon( 43.688675,-1.859645 ) , new LatLon( 43.341450 , -1.392001));

    public static readonly BoundingBox Capbreton = new BoundingBox(new LatLon(43.7 , -1.5 ) , new LatLon(43.6,-1.4));
    public static readonly BoundingBox WestOfCapbreton = new BoundingBox(new LatLon(43.7 , -1.6 ) , new LatLon(43.6,-1.5));
    public static readonly BoundingBox EastOfCapbreton = new BoundingBox(new LatLon(43.7 , -1.4 ) , new LatLon(43.6,-1.3));
    public static readonly BoundingBox AwayFromCapbreton = new BoundingBox(new LatLon(44 , -2.5 ) , new LatLon(43.5,-2.0));

    /// <summary>
    /// Stores the corners exactly as given, skipping the latitude swap and the longitude unwrapping
    /// done by CreateFromPositionsAndCheck.
    /// </summary>
    public static BoundingBox CreateFromRawPositions(LatLon tl,LatLon br)
    {
      return new BoundingBox( tl , br );
    }
    /// <summary>
    /// The parameters come in longitude-first order, while LatLon takes latitude first.
    /// </summary>
    public static BoundingBox CreateFromRawPositions(double lonLeft , double latTop,double lonRight,double latBottom)
    {
      // my constructor wants tl and br
      LatLon tl = new LatLon( latTop , lonLeft );
      LatLon br = new LatLon( latBottom , lonRight );
      return new BoundingBox( tl , br);
    }

    /// <summary>
    /// Screen point (0,0) maps to the top-left corner and (Width,Height) to the bottom-right one;
    /// the check step repairs corners that come back swapped or wrapped.
    /// </summary>
    public static BoundingBox CreateFromProjection(IMatrixProjection projection , Size2D size)
    {
      // get tl corner
      LatLon tlPos =  projection.PointToPos( new Point2DF( 0,0 ));

      // get br (size)
      Point2DF point = new Point2DF(size.Width , size.Height );
      LatLon brPos = projection.PointToPos( point );

      // create
      return CreateFromPositionsAndCheck( tlPos , brPos );
    }
    public static BoundingBox FromSinglePosition(LatLon position)
    {
      // normalize pos
      position = position.Normalized;

      // Produces a zero-size box whose two corners are the same normalized position.
      return new BoundingBox( position , position );
    }
    public static BoundingBox FromSinglePositionAndSize(LatLon position , double sizeDegree)
    {
      // The longitude span is widened by 1/cos(latitude) so the box covers a similar ground width,
      // e.g. at latitude 60 a size of 1 gives 2 degrees of longitude; near the poles the cosine
      // approaches zero and the span grows without bound.
      double dLat = sizeDegree;

      // longitude should increase, depending on latitude
      double dLongAtPos = dLat / Math.Cos( position.Latitude * Math.PI / 180.0 );

      return FromSinglePositionAndSize( position , dLat , dLongAtPos );
    }

    public static BoundingBox FromSinglePositionAndSize(LatLon position , double sizeLatitudeDegree , double sizeLongitudeDegree )
    {
      // corners around pos
      LatLon tl = new LatLon( position.Latitude + sizeLatitudeDegree/2 , position.Longitude - sizeLongitudeDegree/2 );
      LatLon br = new LatLon( position.Latitude - sizeLatitudeDegree/2 , position.Longitude + sizeLongitudeDegree/2 );

      return CreateFromPositionsAndCheck( tl , br );
    }

    public static BoundingBox CreateFromPositionsAndCheck(double lonLeft , double latTop,double lonRight,double latBottom)
    {
      // my constructor wants tl and br
      LatLon tl = new LatLon( latTop , lonLeft );
      LatLon br = new LatLon( latBottom , lonRight );
      return CreateFromPositionsAndCheck( tl , br);
    }

    public static BoundingBox CreateFromPositionsAndCheck(LatLon tl,LatLon br)
    {
      // Only the top-left corner is normalized; br is used as given and unwrapped relative to it
      // below.
      tl = tl.Normalized;

      double bottom = br.Latitude;
      double top = tl.Latitude;

      // check if required to swap br and tl
      if( bottom > top )
      {
        bottom = tl.Latitude;
        top = br.Latitude;
      }

      double right = br.Longitude;
      double left = tl.Longitude;

      // correct br offset
      while(right < left)
        right = right + LatLon.WorldLongitude;

      // get size
      if( (right - left) > LatLon.WorldLongitude )
        right = right - LatLon.WorldLongitude;

      // normalizing es single longitudes overflows!
      if( left >= LatLon.SemiWorldLongitude )
      {
        left = left - LatLon.WorldLongitude;
        right = right - LatLon.WorldLongitude;
      }

      return new BoundingBox( new LatLon( top , left ) , new LatLon( bottom , right ) );
    }
    /// <summary>
    /// This bounding box crosses the antimeridian
    /// </summary>
    public bool IsAntimeridien { get => _BottomRight.Longitude > LatLon.SemiWorldLongitude; }

    /// <summary>
    /// This bounding box crosses the prime meridian
    /// </summary>
    public bool IsMeridien { get => _BottomRight.Longitude > 0 && _TopLeft.Longitude <= 0; }

    /// <summary>
    /// create a new bb
    /// </summary>
    public BoundingBox TranslateWorldLongitude(int numberOfWorlds)
    {
      // create new tl and br
      LatLon tl = TopLeft.TranslateWorldLongitude( numberOfWorlds );
      LatLon br = BottomRight.TranslateWorldLongitude( numberOfWorlds );

      // create
      BoundingBox translatedBB = new BoundingBox( tl , br );

      return translatedBB;
    }
    public bool MoreThanHalfWorldWide
    {
      // Measured on the unwrapped edges, so it is also valid for boxes crossing the antimeridian.
      get => BottomRight.Longitude - TopLeft.Longitude > LatLon.SemiWorldLongitude;
    }
    /// <summary>
    /// intersects with another raw bounding box
    /// </summary>
    public bool IntersectsRaw( BoundingBox other )
    {
      // check left and right
      if( _BottomRight.Longitude < other.TopLeft.Longitude )
        return false;

      if( _TopLeft.Longitude > other.BottomRight.Longitude )
        return false;


      // check top/bottom
      if( _BottomRight.Latitude > other.TopLeft.Latitude )
        return false;

      if( _TopLeft.Latitude < other.BottomRight.Latitude )
        return false;

      return true;
    }
    public bool Intersects( BoundingBox other )
    {
      bool intersects = IntersectsRaw( other ); //  <by default

      // A crossing box stores its right edge beyond SemiWorldLongitude, so a box on the far side
      // of the antimeridian is only found once one of the two boxes is shifted back by a world;
      // all three shift combinations are tried.
      if( IsAntimeridien || other.IsAntimeridien )
      {
        // shift by a -1 world wide length and retry
        intersects |= IntersectsRaw( other.TranslateWorldLongitude( -1 ) );

        BoundingBox shiftedThis = this.TranslateWorldLongitude( -1 );
        intersects |= shiftedThis.IntersectsRaw( other );
        intersects |= shiftedThis.IntersectsRaw( other.TranslateWorldLongitude( -1 ) );
      }

      return intersects;
    }
    /// <summary>
    /// Checks if this bb covers entirely another
    /// </summary>
    public bool CoversEntirely(BoundingBox other)
    {
      if( Contains( other.TopLeft ) == false )
        return false;

      if( Contains( other.TopRight ) == false )
        return false;

      if( Contains( other.BottomLeft ) == false )
        return false;

      if( Contains( other.BottomRight ) == false )
        return false;

      return true;
    }
    /// <summary>
    /// Enlarges by the given degrees on each side
    /// </summary>
    public BoundingBox Enlarge(double dLon , double dLat )
    {
      // create    
      return CreateFromPositionsAndCheck( new LatLon( TopLeft.Latitude + dLat , TopLeft.Longitude - dLon ) , new LatLon( BottomRight.Latitude - dLat , BottomRight.Longitude + dLon ) );
    }
    /// <summary>
    /// Shrinks by a fraction of the size
    /// </summary>
    public BoundingBox Shrink(double percentage)
    {
      double dLon = ( percentage*SizeLongitude ) / 2;
      double dLat = ( percentage*SizeLatitude ) / 2;

      return CreateFromPositionsAndCheck( new LatLon( TopLeft.Latitude - dLat , TopLeft.Longitude + dLon ) , new LatLon( BottomRight.Latitude + dLat , BottomRight.Longitude- dLon ) );
    }
    /// <summary>
    /// Enlarges by a fraction of the size
    /// </summary>
    public BoundingBox Enlarge(double percentage)
    {
      double dLon = ( percentage*SizeLongitude ) / 2;
      double dLat = ( percentage*SizeLatitude ) / 2;

      // create    
      return CreateFromPositionsAndCheck( new LatLon( TopLeft.Latitude + dLat , TopLeft.Longitude - dLon ) , new LatLon( BottomRight.Latitude - dLat , BottomRight.Longitude + dLon ) );
    }
    /// <summary>
    /// This is the only member that changes the box in place, so callers must hold it in a
    /// variable; calling it on a copy leaves the original untouched.
    /// </summary>
    public void Enlarge(LatLon point)
    {
      // check empty
      if( this.IsEmpty )
      {
        _TopLeft = point;
        _BottomRight = point;
        return;
      }

      // get raw pos
      double left = _TopLeft.Longitude;
      double right = _BottomRight.Longitude;
      double top = _TopLeft.Latitude;
      double bottom = _BottomRight.Latitude;

      // check horizontal
      if( point.Longitude < left ) left = point.Longitude;
      if( point.Latitude < bottom ) bottom = point.Latitude;
      if( point.Longitude > right ) right = point.Longitude;
      if( point.Latitude > top ) top = point.Latitude;

      // set
      _TopLeft = new LatLon( top , left );
      _BottomRight = new LatLon( bottom , right );
    }

    /// <summary>
    /// Checks if the position lies inside this bounding box
    /// </summary>
    public bool Contains(LatLon position)
    {
      // check bounds
      if( position.Latitude > TopLeft.Latitude )
        return false;

      if( position.Latitude < BottomRight.Latitude )
        return false;

      // strict check
      if( position.Longitude >= TopLeft.Longitude &&  position.Longitude <= BottomRight.Longitude )
        return true;


      // For a crossing box, the box is also tested after shifting it back one world, which catches
      // positions given on the negative side of the antimeridian.
      if( this.IsAntimeridien )
      {
        // check antimer
        if( position.Longitude >= (TopLeft.Longitude - LatLon.WorldLongitude) &&  position.Longitude <= ( BottomRight.Longitude - LatLon.WorldLongitude ) )
          return true;
      }
      return false;
    }

    public override bool Equals(object obj)
    {
      // wrong type
      if((obj is BoundingBox) == false)
        return false;

      // check content
      BoundingBox right = (BoundingBox) obj;

      // Equality delegates to the corners' LatLon equality.
      return right.TopLeft == this.TopLeft && right.BottomRight == this.BottomRight && right.GetType().Equals( GetType() );
    }
    public static bool operator == (BoundingBox left ,  BoundingBox right)
    {
      return left.TopLeft == right.TopLeft && left.BottomRight == right.BottomRight;
    }
    public static bool operator != (BoundingBox left ,  BoundingBox right)
    {
      return left.TopLeft != right.TopLeft || left.BottomRight != right.BottomRight;
    }
    public override int GetHashCode()
    {
      // XOR makes a box with two equal corners hash to zero and gives the same hash when the
      // corners are exchanged.
      return _TopLeft.GetHashCode() ^ _BottomRight.GetHashCode();
    }
    public double SizeLongitude
    {
      // This is positive for crossing boxes because the right edge is stored unwrapped.
      get { return BottomRight.Longitude  - TopLeft.Longitude; }
    }
    public double SizeLatitude
    {
      get { return TopLeft.Latitude - BottomRight.Latitude; }
    }
    public LatLon Center
    {
      get
      {
        // The midpoint is not normalized, so a crossing box can report a center longitude beyond
        // SemiWorldLongitude.
        double longitude = (BottomRight.Longitude + TopLeft.Longitude )/2;
        return new LatLon( (TopLeft.Latitude + BottomRight.Latitude )/2 , longitude );
      }
    }
    public double LeftDegree { get => TopLeft.Longitude; }
    public double RightDegree { get => BottomRight.Longitude; }
    public double TopDegree { get => TopLeft.Latitude; }
    public double BottomDegree { get => BottomRight.Latitude; }
    /// <summary>
    /// Output is ordered left;top;right;bottom in invariant culture, wrapped in braces; an empty
    /// box writes "{0;0;0;0}", which TryParse turns back into Empty.
    /// </summary>
    public string Formatte( bool decimalOnly = false)
    {
      string str;

      if( IsEmpty )
      {
        str = "{0;0;0;0}";
      }
      else
      {
        if( !decimalOnly )
          str = string.Format( CultureInfo.InvariantCulture ,"{0};{1};{2};{3}" , LeftDegree , TopDegree , RightDegree , BottomDegree );
        else
          str = string.Format( CultureInfo.InvariantCulture ,"{0};{1};{2};{3}" , (int) LeftDegree , (int) TopDegree , (int) RightDegree , (int) BottomDegree );

        str = "{" + str + "}";
      }
      return str;
    }
    public static bool TryParse(string str , out BoundingBox bb )
    {

      bool parsingOk = false;

      try
      {
        // Null or empty input returns false with Empty and, unlike the malformed cases, is not
        // logged.
        if( string.IsNullOrEmpty( str ) )
        {
          parsingOk = false;
          // return empty bb
          bb = BoundingBox.Empty;
          return parsingOk;
        }

        // get {
        int startFormatte = str.IndexOf( '{' );
        if( startFormatte == -1 )
          throw new Exception( "invalid format for BoundingBox" );

        // get }
        int endFormatte = str.IndexOf( '}' );
        if(  endFormatte == -1 )
          throw new Exception( "invalid format for BoundingBox" );

        // get content
        string content = str.Substring(startFormatte+1 , endFormatte - startFormatte  -1  );
        // Seven characters is the shortest possible four-value content, "0;0;0;0".
        if( content.Length < 7 )
          throw new Exception( "invalid format for BoundingBox" );

        // split
        string[] split = content.Split(';');

        // eval
        if( split.Length != 4 )
          throw new Exception( "invalid format for BoundingBox" );

        parsingOk = true;

        // parse
        parsingOk &= double.TryParse( split[0] , NumberStyles.Number , CultureInfo.InvariantCulture , out double valueLeft );
        parsingOk &= double.TryParse( split[1] , NumberStyles.Number , CultureInfo.InvariantCulture , out double valueTop );
        parsingOk &= double.TryParse( split[2] , NumberStyles.Number , CultureInfo.InvariantCulture , out double valueRight );
        parsingOk &= double.TryParse( split[3] , NumberStyles.Number , CultureInfo.InvariantCulture , out double valueBottom );

        // check if error
        if( parsingOk == false )
          throw new Exception( "invalid format for BoundingBox" );

        // check if empty
        if( valueTop == 0 && valueLeft == 0 && valueRight == 0 && valueBottom == 0 )
          bb = BoundingBox.Empty;
        else
          bb = BoundingBox.CreateFromRawPositions( new LatLon( valueTop,valueLeft ) , new LatLon( valueBottom,valueRight ) );
      }
      catch( Exception e )
      {
        // Every format error ends here, so a failed parse logs the exception and yields Empty and
        // false instead of throwing.
        Logger.Error( e );
        bb = BoundingBox.Empty;
        parsingOk = false;
      }

      return parsingOk;
    }
  } // class

} // namespaces
