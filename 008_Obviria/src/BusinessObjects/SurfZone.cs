/*
 * Zone identified by FID, which carries both MelnerioJSon attributes, with a set-only Name kept
 * privately.
 */
using Obviria.Core;

namespace Obviria.BusinessObjects
{
    public class SurfZone
    {
        [MelnerioJSonOnlyFID]
        [MelnerioJSon]
        public int FID   
        {
            get;
            set;
        }
        string _Name;
        [MelnerioJSon]
        public string Name
        {
            set
            {
                _Name = value;
            }
        }

        

    }
}
