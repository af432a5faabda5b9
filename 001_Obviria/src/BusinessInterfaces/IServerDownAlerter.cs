using System.Collections.Generic;
using Obviria.BusinessObjects;
using Obviria.BusinessServices;

namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Class in charge of checking the server availability (and sending sad emails)
    /// </summary>
    public interface IServerDownAlerter
    {
        ModelHealthReport CheckModelsHealth(bool onlyEssential);
        /// <summary>
        /// Takes the FIDs of the failing models and returns the reason to send, if any.
        /// </summary>
        EmailReason ShouldSendEmail(List<int> modelsWithProblem);
        void SendAlertEmail(ModelHealthReport report);
    }
}
