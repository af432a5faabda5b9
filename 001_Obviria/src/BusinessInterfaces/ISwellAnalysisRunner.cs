/*
 * Declares running a swell analysis from input parameters, plus a bool self-test.
 */
using ReefExplorer;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Helper to run Swan 
    /// </summary>
    public interface ISwellAnalysisRunner
    {
        SwellAnalysis Run(SwanAnalysisRunInputParameters inputParameters);

        /// <summary>
        /// This overload adds an AngleMinMax sector argument.
        /// </summary>
        SwellAnalysis Run(SwanAnalysisRunInputParameters inputParameters, AngleMinMax sector);

        bool SelfTest();
    }
}
