/*
 * Plain pair of a workspace's id and display name, used for lists in the UI.
 */
namespace ElleVo.NetworkService.RemoteWorkspace.Models
{
    class WorkspaceInfo
    {
        public string Id { get; set; }
        public string Name { get; set; } 
    }
}
