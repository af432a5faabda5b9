namespace Obviria.DAL
{
    /// <summary>
    /// Appels à la DB MelnerioRepository
    /// </summary>
    public interface IMelnerioRepositoryDAL
    {
        /// <summary>
        /// Récupérer le fichier data ou image relatif dans un memory stream.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public MemoryStream Get(string path);


        /// <summary>
        /// Retourne les sampleMatrix pour upload
        /// </summary>
        /// <param name="isMask"></param>
        /// <returns></returns>
        public Dictionary<int, (string, long, string)> EnumerateSampleFiles(bool isMask);


        /// <summary>
        /// Récupérer la sample matrix ad 00h00 du model. Avec noms canoniques et cache control de 2 mois.
        /// throw si le DataModelFID n'existe pas, return null si l'item n'est pas dans le blob storage !
        /// </summary>
        /// <param name="dataModelFID"></param>
        /// <param name="isMask">Pour la place des image, dans les deux sens</param>
        /// <returns></returns>
        public MemoryStream GetSampleMatrix(int dataModelFID, bool isMask);


        /// <summary>
        /// /10/10/tata.txt remains on same machine, blob added at each upload
        /// </summary>
        /// <param name="path"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool InsertOrUpdate(string path, Stream stream);


        /// <summary>
        /// Ecrit la fichier sample circuit name.bmp ou le masque.bmp
        /// </summary>
        /// <param name="dataModelFID"></param>
        /// <param name="stream"></param>
        /// <param name="isMask">Pour la place des image, dans les deux sens</param>
        /// <returns></returns>
        public bool InsertOrUpdateSampleMatrix(int dataModelFID, Stream stream, bool isMask);
    }
}
