/*
 * Declares one method that returns a DatabaseConnectionViewModel for its callers.
 */
using ElleVo.DatabaseConnection.ViewModels;

namespace ElleVo.DatabaseConnection
{
    public interface IDatabaseManagementVMProvider
    {
		DatabaseConnectionViewModel CreateConnectionViewModel();
	}
}
