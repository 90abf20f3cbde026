/*
 * Creates a global-mode workspace package at the given zip path through EnvironmentBase.Init,
 * without the project folders.
 */
using DravoLio.Managers;

namespace DravoLio.Models.EnvironmentService
{
    public class GlobalEnvironment : EnvironmentBase
    {
        public GlobalEnvironment()
        {

        }
        public void Init(string zipFilePath)
        {
            Init(EnvironmentMode.Global, zipFilePath);
        }

    }
}
