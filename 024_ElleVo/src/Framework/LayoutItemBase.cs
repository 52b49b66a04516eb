using System;
using System.IO;
using System.Xml.Linq;

using Caliburn.Micro;

namespace ElleVo.Framework
{
   /// <summary>
   /// Base for layout panels: keeps an id, a content id, selection and icon state with change
   /// notification, and an xml state file path.
   /// </summary>
   public abstract class LayoutItemBase : Screen, ILayoutItem
   {
      #region private members
      protected System.Guid id;
      private bool isSelected;
      private System.Windows.Media.ImageSource iconSource;
      #endregion

      #region construction
      /// <summary>
      /// Initializes a new instance of the <see cref="LayoutItemBase"/> class.
      /// </summary>
      /// <param name="id">The id.</param>
      /// <param name="contentId">The content id.</param>
      protected LayoutItemBase(Guid id, string contentId = null)
      {
         this.id = id;
         // Without a content id, the Guid's string form is used, so ContentId is never null.
         this.ContentId = contentId ?? id.ToString();
      }

      /// <summary>
      /// A fresh Guid each time means parameterless instances never share an id or default content
      /// id.
      /// </summary>
      protected LayoutItemBase() : this(Guid.NewGuid(), null)
      {
      }
      #endregion

      #region properties
      /// <summary>
      /// Gets the id.
      /// </summary>
      /// <value>The id.</value>
      public Guid Id
      {
         get
         {
            return id;
         }
      }

      /// <summary>
      /// Gets the content id.
      /// </summary>
      /// <value>The content id.</value>
      public string ContentId { get; }

      /// <summary>
      /// Gets the index.
      /// </summary>
      /// <value>The index.</value>
      public int Index { get; private set; }

      /// <summary>
      /// Gets or sets the config file path.
      /// </summary>
      /// <value>The config file path.</value>
      public string ConfigFilePath { get; set; }

      public abstract System.Windows.Input.ICommand CloseCommand { get; }

      public System.Windows.Media.ImageSource IconSource
      {
         get { return iconSource; }

         set
         {
            iconSource = value;
            this.NotifyOfPropertyChange("IconSource");
         }
      }

      public bool IsSelected
      {
         get
         {
            return isSelected;
         }

         set
         {
            isSelected = value;
            NotifyOfPropertyChange(() => IsSelected);
         }
      }
      #endregion

      /// <summary>
      /// Updates the specified workspace.
      /// </summary>
      /// <param name="workspace">The workspace.</param>
      /// <param name="index">The index.</param>
      public void Update(ElleVo.Framework.Services.IWorkspace workspace, int index)
      {
         // Index and ConfigFilePath change only here; until Update runs, Index is 0 and
         // ConfigFilePath is null.
         this.Index = index;
         // The type name plus index gives each panel its own file, for example "ChartView_2"
         // becomes ChartView_2.xml in the workspace directory.
         string fileName = String.Format("{0}_{1}", this.GetType().Name, index);
         string filePath = Path.Combine(workspace.WorkspaceDirectory, fileName);
         // ChangeExtension swaps any text after a final dot in the name for ".xml".
         this.ConfigFilePath = Path.ChangeExtension(filePath, ".xml");
      }

      /// <summary>
      /// Called when [load state].
      /// </summary>
      /// <param name="state">The state.</param>
      public virtual void LoadState(XElement state)
      {
      }

      /// <summary>
      /// Called when [save state].
      /// </summary>
      /// <param name="name">The name.</param>
      /// <returns></returns>
      public virtual XElement SaveState(XName name)
      {
         // The default saves an empty element with the given name; subclasses override this to
         // write their state.
         return new XElement(name);
      }
   }
}
