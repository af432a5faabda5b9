/*
 * Offers a contextual action that turns a selected external spot into a surf spot. SetObject
 * stores the selection, and the delegate from GetAction reads it only when run. Running it creates
 * the spot through the injected creator, runs the creator's follow-up actions, and saves the spot
 * through a DAL resolved from the static container.
 */
using Ninject;
using System;
using System.Collections.Generic;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.DAL;

namespace Obviria.Charting
{
    class SurfSpotFromBeyondContextualAction : IContextualAction
    {
        ISurfSpotCreator _SurfSpotCreator;
        SurfSpotFromBeyond _SurfSpotFromBeyond;
        ISurfSpotDAL _SurfSpotDAL;

        [Inject]
        public SurfSpotFromBeyondContextualAction(ISurfSpotCreator surfSpotCreator, ISurfSpotDAL surfSpotDAL)
        {
            _SurfSpotCreator = surfSpotCreator;
            _SurfSpotFromBeyond = null;
            _SurfSpotDAL = surfSpotDAL;
        }

        public Type FocusedType => typeof(SurfSpotFromBeyond);

        public string Name => "Convert to surf spot";

        public bool SetObject(object o)
        {
            // Any other object stores null and still returns true, so a SurfSpotFromBeyond must be
            // set before the action runs.
            _SurfSpotFromBeyond = o as SurfSpotFromBeyond;
            return true;
        }

        public Action GetAction()
        {
            return () =>
            {
                var name = _SurfSpotFromBeyond.Name;
                // The short name is the first five characters upper-cased, or the whole name if it
                // is shorter: "Rocky Point" becomes "ROCKY".
                var shortName = name.Substring(0, Math.Min(5, name.Length)).ToUpper();
                var surfSpot = _SurfSpotCreator.CreateSurfSpot(_SurfSpotFromBeyond.Position, _SurfSpotFromBeyond.Name, shortName, out List<Func<bool>> postActions, "France");
                // A null result from the creator skips the follow-up actions and the save.
                if (surfSpot != null)
                {
                    // Follow-up actions run before the save, and their boolean results are not
                    // checked.
                    if (postActions != null)
                    {
                        foreach (var postAction in postActions)
                        {
                            postAction();
                        }
                    }
                    MelnerioNinject.Get<ISurfSpotDbDAL>().InsertOrUpdate(surfSpot);
                }
            };
        }
    }
}
