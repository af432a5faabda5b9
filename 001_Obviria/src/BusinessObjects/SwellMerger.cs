/*
 * Prepares two swell lists for merging and provides the closeness tests used to match their items.
 * The constructor makes the list that starts later the second list and checks that the earlier
 * list still covers that start date. It stores that date in _LaDateOuIlFautMerger, sets six
 * mapping slots to -1 and allocates six empty item slots. HasDateInCommon (an inclusive overlap
 * test) and the IsNear overloads are stateless static helpers.
 */
namespace Obviria.BusinessObjects;

public class SwellMerger
{
    SwellList _FirstSwellList;
    SwellList _SecondSwellList;
    DateTime _LaDateOuIlFautMerger;


    private int[] _SecondSwellMapping;
    private SwellItem[] _SecondSwellItems;


    public SwellMerger(SwellList swell1, SwellList swell2) 
    {

        // When both first dates are equal, swell2 becomes the second list.
        if (swell1.GetFirstDate() > swell2.GetFirstDate()) {
            _SecondSwellList = swell1;
            _FirstSwellList = swell2;
        } else {
            _SecondSwellList = swell2;
            _FirstSwellList = swell1;
        }

        DateTime laDateDuRaccord = _SecondSwellList.GetFirstDate();

        DateTime dernierePremiereList = _FirstSwellList.GetLastDate();
        // Throws a plain Exception when the earlier list ends before the later one begins, so the
        // two lists must overlap.
        if (dernierePremiereList < laDateDuRaccord) {
            throw new Exception();
        }

        DateTime premiereDatePremiereList = _FirstSwellList.GetFirstDate();
        if (premiereDatePremiereList > laDateDuRaccord) {
            throw new Exception();
        }

        _LaDateOuIlFautMerger = laDateDuRaccord;
        _SecondSwellMapping = new int[6];
        for (int i = 0; i < 6; i++) {
            _SecondSwellMapping[i] = - 1;
        }

        _SecondSwellItems = new SwellItem[6];

    }

    static bool HasDateInCommon(Swell a, Swell b) {
        if (a.FirstDate > b.LastDate) {
            return false;
        }

        if (a.LastDate < b.FirstDate) {
            return false;
        }

        return true;
    }


    /// <summary>
    /// This is a ratio test, exclusive at both ends: 2.0 against 2.1 gives about 0.95 and is near,
    /// while 2.0 against 2.3 gives about 0.87 and is not.
    /// </summary>
    private static bool IsNear(float val1, float val2) {
        float cal = val1 / val2;
        if ((cal > 0.9f) && (cal < 1.1f)) {
            return true;
        }
        return false;

    }

    /// <summary>
    /// Shifts val1 by a full turn when the raw gap goes past 180 degrees, then takes values within
    /// 5 degrees as near.
    /// </summary>
    private static bool IsNearAngle(float val1, float val2) {

        // Example: 358 against 2 differs by 356, so val1 becomes -2, the gap is 4, and the angles
        // are near.
        if ((val1 - val2) > 180.0f) {
            val1 -= 360.0f;
        }

        if ((val1 - val2) < -180.0f) {
            val1 += 360.0f;
        }

        if (Math.Abs(val2 - val1) > 5.0f) {
            return false;
        }
        return true;

    }

    private static bool IsNear(SwellItem item1, SwellItem item2) {

        if (IsNear(item1.Hs, item2.Hs) && IsNear(item1.Tp, item2.Tp) && IsNearAngle(item1.Dir, item2.Dir)) {
            return true;
        }


        return false;
    }


}
