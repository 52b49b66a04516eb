/*
 * Shows a connection in the explorer under its name, opening its configuration view model with OK,
 * Apply and Cancel buttons. The item follows the connection's ConfigChanged event to keep its
 * display name current.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.ConnectionService.Models
{
  internal class ConfigureConnectionExplorerItem : ExplorerItem
  {
    private IConnection connection;

    /// <summary>
    /// The base constructor receives a lambda, so the configuration view model is built only when
    /// the base invokes it, not when the item is created.
    /// </summary>
    public ConfigureConnectionExplorerItem(IConnection connection)
      : base(connection.Name, () => connection.ConnectionViewModelFactory.CreateConfigurationViewModel(DialogButtons.OkApplyCancel), null)
    {
      Connection = connection;
      SymbolContent = connection.ConnectionViewModelFactory.ExplorerSymbol;
    }

    public IConnection Connection
    {
      get { return connection; }
      set
      {
        // Assigning the same connection again is a no-op, so the handler is never added twice; a
        // new connection has the handler moved from the old one.
        if (!ReferenceEquals(connection, value))
        {
          if (connection != null)
            connection.ConfigChanged -= OnConfigChanged;
          connection = value;
          if (connection != null)
            connection.ConfigChanged += OnConfigChanged;
        }
      }
    }

    private void OnConfigChanged(object sender, EventArgs e)
    {
      IConnection item = sender as IConnection;
      // Only a change of name touches DisplayName; other configuration changes are ignored.
      if (item != null && DisplayName != item.Name)
        DisplayName = item.Name;
    }

    public override void Dispose()
    {
      // Setting null detaches OnConfigChanged, so the connection stops calling into a disposed
      // item.
      Connection = null;
      base.Dispose();
    }
  }
}
