/*
 * Names a workspace by number, falling back to defaults when name or description is null or
 * whitespace: id 3 with neither gives the name "Workspace 3" and the same text as description.
 */
namespace ElleVo.AppCore.Modules.Shell.Workspaces
{
    public class WorkspaceInfo
    {
        public WorkspaceInfo( int workspaceId, string workspaceName = null, string description = null )
        {
            WorkspaceId = workspaceId;
            WorkspaceName = string.IsNullOrWhiteSpace( workspaceName ) ? $"Workspace {workspaceId}" : workspaceName;
            Description = string.IsNullOrWhiteSpace( description ) ? WorkspaceName : description;
        }

        public int WorkspaceId { get; private set; }

        public string WorkspaceName { get; set; }

        public string Description { get; set; }
    }
}
