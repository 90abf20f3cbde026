/*
 * Creates a project-mode package at the given zip path, adding project folders and leaving export
 * and report directories.
 */
using DravoLio.Managers;

namespace DravoLio.Models.EnvironmentService
{
    public class ProjectEnvironment : EnvironmentBase
    {
        public ProjectEnvironment()
        {

        }
        public void Init(string zipFilePath)
        {
            Init(EnvironmentMode.Project, zipFilePath);
        }

    }
}
