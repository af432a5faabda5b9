using Obviria.Core;

namespace Obviria.DAL
{
    /// <summary>
    /// Récupère en DB ou dans son repo data la liste des offsets de whole cap (64 texts) en ne chargeant que les 1024 raws du bloc.
    /// </summary>
    public interface IBlockMatrixDAL
    {
        /// <summary>
        /// Dans les repositories (Blocks', PapaMatrix (FillMachine), InputRepo (Poseidon) le nombre de raws par bloc
        /// </summary>
        int BlockSize { get; }

        /// <summary>
        /// Récupère sur un seul appel au serveur, avec toutes les semaines au besoin, soit une matrice par day soit par intervalle journalier
        /// tous les data en start-offset-mode sur une région de la grille 2048 * 2048.
        /// </summary>
        /// <param name="blockId">Centre de tous les hourTexts prévus dans la requête</param>
        /// <param name="modelFID">dataModelFID</param>
        /// <param name="dayDate">DateTime de jour</param>
        /// <param name="timeMs">call duration (param out)</param>
        /// <returns>le gros datamatrix</returns>
        public DataMatrixList GetMatricesForBlockDay(Point2D blockId, int modelFID, DateTime dayDate, out double timeMs);


        /// <summary>
        /// Ne renvoi rien si out of model !
        /// </summary>
        /// <param name="blockId"></param>
        /// <param name="modelFID"></param>
        /// <param name="dayDate"></param>
        /// <returns></returns>
        public Task<DataMatrixList> GetMatricesForBlockDayAsync(Point2D blockId, int modelFID, DateTime dayDate);
    }
}
