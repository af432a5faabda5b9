/*
 * Stores one SwellMatrix per SwellTypes value. Total is set by the constructor and the others are
 * added through SetSwell, and Get returns null for a type never set. ThrowIfNotConsistent first
 * requires a Total and then runs each stored matrix's own check.
 */
using System;
using System.Collections.Generic;

namespace Obviria.Core
{
    /// <summary>
    /// Some matrix about swellmap.
    /// Basic is just a max map, but we may hold more informations like swell directions...
    /// </summary>
    public class MultiSwellMatrix
    {
        #region enums
        public enum SwellTypes
        {
            Total,
            First,
            Second,
            Wind
        };
        #endregion

        #region Methods
        public void SetSwell(SwellTypes type, SwellMatrix matrix)
        {
            // Overwrites any earlier matrix for the type, Total included.
            _Dico[type] = matrix;
        }

        public SwellMatrix Get(SwellTypes type)
        {
            SwellMatrix matrix;
            _Dico.TryGetValue(type, out matrix);
            return matrix;
        }

        public SwellMatrix GetTotal()
        {
            SwellMatrix matrix;
            _Dico.TryGetValue(SwellTypes.Total, out matrix);
            return matrix;
        }

        public void ThrowIfNotConsistent()
        {
            // The Total check comes first, so a missing Total raises this message before any
            // per-matrix check runs.
            if (GetTotal() == null) throw new Exception("SwellMatrix not consistent");
            foreach(var m in _Dico.Values)
            {
                m.ThrowIfNotConsistent();
            }
        }
        #endregion

        #region constructor
        public MultiSwellMatrix(SwellMatrix total)
        {
            _Dico = new Dictionary<SwellTypes, SwellMatrix>();
            _Dico[SwellTypes.Total] = total;
        }
        #endregion

        #region Members
        Dictionary<SwellTypes, SwellMatrix> _Dico;
        #endregion
    }
}
