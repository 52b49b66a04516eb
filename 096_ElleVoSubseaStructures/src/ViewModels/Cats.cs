/*
 * Draws subsea CATs as yellow cross-in-circle symbols on every 2D map and lists them in a side
 * tool pane, both fed from one ICatsProvider. CatsMapCollectionViewModel adds one "CATs" layer per
 * map. Each layer's CatsMapLayerViewModel keeps one CatMapEntityLayerViewModel per cat and resyncs
 * them by Id when the provider raises CatsChanged. Each entity view model follows its own cat's
 * Changed event and reads or writes its symbol style as XML. Separately, CatsViewModel rebuilds a
 * flat list of CatViewModel text snapshots whenever the provider changes.
 */
namespace ElleVo.SubseaStructures.ViewModels
{
    using Common.Interfaces;
    using Common.Units;
    using Common.ViewModel;
    using Framework;
    using Framework.Services;
    using LocalizedResources;
    using Maps;
    using Maps.ViewModels;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Linq;

    /// <summary>
    /// Gives each map a CATs layer view model, sharing the one provider among them.
    /// </summary>
    public class CatsMapCollectionViewModel : MapCollectionViewModel
    {
        private ICatsProvider catsProvider;
        public CatsMapCollectionViewModel(ICatsProvider catsProvider)
        {
            this.catsProvider = catsProvider;
            // The ToArray snapshot lets the loop run even if maps are added to the collection
            // meanwhile; maps added later arrive through OnMapAdded instead.
            foreach (Map map in MapCollection.Instance.ToArray())
            {
                this.AddMap(map);
            }
        }

        #region Event Handlers

        protected override void OnMapAdded(Map map)
        {
            this.AddMap(map);
        }

        protected void ProjectConfigurationChanged()
        {
            // Each child is cast to CatsMapLayerViewModel, so a child of any other type would
            // throw here.
            foreach (MapLayerViewModel child in this.ViewModels)
            {
                ((CatsMapLayerViewModel)child).Redraw();
            }
        }

        #endregion

        #region Methods

        private void AddMap(Map map)
        {
            try
            {
                // ZIndex is set before AddLayer so the layer is stacked at 10 from the moment it
                // joins the map. Any exception is swallowed, so a map that rejects the layer
                // simply gets no CATs view model.
                MapLayer mapLayer = map.CreateMapLayer("CATs");
                mapLayer.ZIndex = 10;
                map.AddLayer(mapLayer);
                this.ViewModels.Add(new CatsMapLayerViewModel(this.catsProvider, mapLayer));
            }
            catch { }
        }

        #endregion
    }

    /// <summary>
    /// Holds one entity view model per cat on one map layer and keeps that set matched to the
    /// provider's cats by Id.
    /// </summary>
    public class CatsMapLayerViewModel : MapLayerViewModel
    {
        private ICatsProvider catsProvider;
        internal const string SerializationName = "Cats";

        public CatsMapLayerViewModel(ICatsProvider catsProvider, MapLayer mapLayer) :
            base(mapLayer)
        {
            // Assigning through the property rather than the field subscribes to CatsChanged
            // before the initial population.
            this.CatsProvider = catsProvider;

            //	Populate
            foreach (var cat in catsProvider.Cats)
            {
                AddCatEntity(cat);
            }
        }

        #region Properties & Indexers

        /// <summary>
        /// The setter detaches the old provider's handler before attaching the new one, so setting
        /// null unsubscribes. The equality check means reassigning the same provider does not
        /// subscribe twice.
        /// </summary>
        private ICatsProvider CatsProvider
        {
            get { return this.catsProvider; }
            set
            {
                if (this.catsProvider != value)
                {
                    if (this.catsProvider != null)
                    {
                          this.catsProvider.CatsChanged -= this.OnCatCollectionChanged;
                    }
                    this.catsProvider = value;
                    if (this.catsProvider != null)
                    {
                        this.catsProvider.CatsChanged += this.OnCatCollectionChanged;
                    }
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Diffs by Id instead of rebuilding. For example, existing view models {A, B} and provider
        /// cats {B, C} remove A and add C, while B is left as it is. Removal runs first, and the Id
        /// lists are copied up front, so the collection can change while the loops run. Any
        /// exception is swallowed and leaves the layer partly synced.
        /// </summary>
        private void OnCatCollectionChanged(object sender, EventArgs e)
        {
            try
            {
                var cats = this.catsProvider.Cats;
                var cvmIds = this.mapEntityLayerViewModels.Select(i => i.Id).ToList();
                var catIds = cats.Select(i => i.Id).ToList();

                //	Look for items to remove (in cvmIds but not in catIds)
                foreach (var id in cvmIds.Except(catIds).ToArray())
                {
                    var viewModel = this.mapEntityLayerViewModels.FirstOrDefault(i => i.Id == id);
                    if (viewModel != null)
                    {
                        RemoveCatEntityLayerViewModel(viewModel);
                    }
                }

                //	Look for items to add (in catIds but not in cvmIds)
                foreach (var id in catIds.Except(cvmIds).ToArray())
                {
                    var cat = cats.FirstOrDefault(i => i.Id == id);
                    if (cat != null)
                    {
                        // Called without XML, so a cat added here gets the default style.
                        AddCatEntity(cat);
                    }
                }
            }
            catch { }
        }

        #endregion

        #region Methods

        /// <summary>
        /// When itemsXElement is given, the persisted style is the first "Cat" child whose Id
        /// attribute parses as a Guid equal to cat.Id. A child with no Id is skipped, and no match
        /// leaves configElement null so the defaults stay.
        /// </summary>
        private void AddCatEntity(Cat cat, XElement itemsXElement = null)
        {
            var entityLayer = this.CreateEntityLayer(cat.Name, cat.Id);

            //	Look for persisted style
            XElement configElement = null;
            if (itemsXElement != null)
            {
                var catsXElements = itemsXElement.Elements("Cat");
                configElement =
                    catsXElements == null
                    ? null
                    : catsXElements.FirstOrDefault(l =>
                    {
                        Guid? id = (Guid?)l.Attribute("Id");
                        return id.HasValue && id.Value == cat.Id;
                    });
            }

            //	Add
            this.AddMapEntityLayerViewModel(new CatMapEntityLayerViewModel(cat, entityLayer, configElement));
        }

        private void RemoveCatEntity(Cat cat)
        {
            var viewModel = this.mapEntityLayerViewModels.FirstOrDefault(i => i.Id == cat.Id);
            if (viewModel != null)
            {
                RemoveCatEntityLayerViewModel(viewModel);
            }
        }

        /// <summary>
        /// Removes the entity layer from the map layer before dropping the view model from this
        /// layer's list.
        /// </summary>
        private void RemoveCatEntityLayerViewModel(MapEntityLayerViewModel viewModel)
        {
            if (viewModel != null)
            {
                this.MapLayer.RemoveLayer(viewModel.EntityLayer, true);
                this.RemoveMapEntityLayerViewModel(viewModel);
            }
        }

        /// <summary>
        /// Re-projects every cat's symbol. It is used when the projection configuration changes.
        /// </summary>
        public void Redraw()
        {
            foreach (CatMapEntityLayerViewModel child in this.mapEntityLayerViewModels)
            {
                child.Redraw();
            }
        }

        #endregion

        #region Base Class Overrides

        public override XName XName => SerializationName;

        /// <summary>
        /// Clearing the provider through the property unsubscribes CatsChanged, so a disposed layer
        /// stops reacting to provider changes.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.CatsProvider = null;
        }
        #endregion
    }

    /// <summary>
    /// Shows one cat as a labeled symbol, exposes its style and read-only details as properties,
    /// and saves or restores the style as a "Cat" XML element.
    /// </summary>
    public class CatMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        private Cat cat;
        private MapLabeledSymbolEntity symbolEntity;
        internal const string SerializationName = "Cat";

        public CatMapEntityLayerViewModel(Cat cat, MapEntityLayer entityLayer, XElement configElement = null) :
            base(entityLayer)
        {
            // The sequence is to create and render the symbol with default style, then override it
            // from configElement, then subscribe. Persisted settings therefore win over the
            // defaults, and no Changed event can fire before the symbol exists.
            this.entityLayer.Opacity = .8;

            this.cat = cat;

            //	SymbolEntity
            this.symbolEntity = new MapLabeledSymbolEntity(entityLayer.Map)
            {
                Origin = Projection.ProjectToMap(this.cat.Projected2D),
                SymbolType = EntitySymbolType.CrossInCircle,
                SymbolSize = Length.FromFeet(4).Projected2DValue,
                ScaleSymbol = false,
                Stroke = Brushes.Yellow,
                Foreground = Brushes.Yellow,
                Label = cat.Name,
                LabelBrush = Brushes.Tan,
                EmSize = 8.0,
                MinimumScale = 0.6,
                UniqueName = cat
            };
            this.AddMapEntity(this.symbolEntity);
            this.symbolEntity.Render();

            //	ConfigXElement
            this.FromXElement(configElement);

            //	Hook up
            this.cat.Changed += OnCatChanged;
        }

        #region Properties & Indexers

        /// <summary>
        /// Hiding collapses only the symbol, not the whole entity layer. The setter re-renders even
        /// when the value is unchanged.
        /// </summary>
        [DisplayName("Visibility"), Category("Basic|Symbol")]
        public bool SymbolVisibilty
        {
            get { return this.symbolEntity.Visibility == Visibility.Visible; }
            set
            {
                this.symbolEntity.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                this.symbolEntity.Render();
            }
        }

        [DisplayName("Outline")]
        public Color SymbolOutlineColor
        {
            // The getter reads the Color of the current Stroke brush. The setter replaces the
            // brush and re-renders only when the colour actually differs.
            get { return this.symbolEntity.Stroke.Color; }
            set
            {
                if (this.symbolEntity.Stroke.Color != value)
                {
                    this.symbolEntity.Stroke = new SolidColorBrush(value);
                    this.symbolEntity.Render();
                }
            }
        }

        [DisplayName("Fill")]
        public Color SymbolFillColor
        {
            get { return this.symbolEntity.Foreground.Color; }
            set
            {
                if (this.symbolEntity.Foreground.Color != value)
                {
                    this.symbolEntity.Foreground = new SolidColorBrush(value);
                    this.symbolEntity.Render();
                }
            }
        }

        [DisplayName("Label")]
        public Color SymbolColor
        {
            get { return this.symbolEntity.LabelBrush.Color; }
            set
            {
                if (this.symbolEntity.LabelBrush.Color != value)
                {
                    this.symbolEntity.LabelBrush = new SolidColorBrush(value);
                    this.symbolEntity.Render();
                }
            }
        }

        [Category("Detail|General")]
        public string Name
        {
            get { return this.cat.Name; }
        }
        /// <summary>
        /// This is the cat's runtime class name, not a stored field.
        /// </summary>
        public string Type
        {
            get { return this.cat.GetType().Name; }
        }
        [Category("Position")]
        public string East
        {
            // These strings come from the raw model values' ToString, not from the distance
            // formats that CatViewModel uses.
            get { return this.cat.Projected2D.Easting.ToString(); }
        }
        public string North
        {
            get { return this.cat.Projected2D.Northing.ToString(); }
        }
        public string Depth
        {
            get { return this.cat.Depth.ToString(); }
        }

        [Browsable(false)]
        public bool IsCurrentMapCenter { get; set; }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A change reapplies the name as the label and re-projects the origin. Any failure is
        /// swallowed, so the symbol keeps its previous state.
        /// </summary>
        private void OnCatChanged(object sender, EventArgs e)
        {
            try
            {
                this.symbolEntity.Label = this.cat.Name;
                this.Redraw();
            }
            catch { }
        }
        #endregion

        #region Methods

        public void Redraw()
        {
            this.symbolEntity.Origin = Projection.ProjectToMap(this.cat.Projected2D);
            this.symbolEntity.Render();
        }

        #endregion

        #region Base Class Overrides

        public override XName XName => SerializationName;

        /// <summary>
        /// The element is always named SerializationName ("Cat"), whatever name is passed, which
        /// matches what AddCatEntity searches for. Id and Name are written as attributes, while the
        /// symbol style and IsCurrentMapCenter are child elements.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            return new XElement(SerializationName,
                new XAttribute("Id", this.cat.Id),
                new XAttribute("Name", this.cat.Name),
                new XAttribute("Visible", this.Visible),
                this.symbolEntity.ToXElement("Symbol"),

                new XElement("IsCurrentMapCenter", this.IsCurrentMapCenter)
                );
        }

        /// <summary>
        /// A null element means the file holds no settings for this cat, so the defaults set in the
        /// constructor stay.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                //	No error - simply the file does not contain this cat's settings
                return;
            }

            try
            {
                // The ?? binds tighter than ?:, so a missing or unparsable-as-null Visible
                // attribute counts as true and the layer is shown.
                this.entityLayer.Visibility = (bool?)element.Attribute("Visible") ?? true ? Visibility.Visible : Visibility.Collapsed;

                //	Style
                this.symbolEntity.FromXElement(element.Element("Symbol"));

                // A missing IsCurrentMapCenter element defaults to true, not false.
                this.IsCurrentMapCenter = (bool?)element.Element("IsCurrentMapCenter") ?? true ? true : false;
            }
            catch { }
        }

        /// <summary>
        /// Detaching from cat.Changed keeps the cat from holding a reference to, and calling into,
        /// a disposed view model.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.cat.Changed -= this.OnCatChanged;
        }
        #endregion
    }

    /// <summary>
    /// Bindable text snapshot of one cat for the list pane. Values are formatted once when Cat is
    /// set, and this class does not subscribe to cat.Changed, so they refresh only when
    /// CatsViewModel rebuilds the list.
    /// </summary>
    public class CatViewModel : BindableObject
    {
        private Cat cat;
        private string name;
        private string description;
        private string northing;
        private string easting;
        private string depth;
        private string heading;

        /// <summary>
        /// Initializes a new instance of the <see cref="CatViewModel"/> class.
        /// </summary>
        /// <param name="cat"></param>
        public CatViewModel(Cat cat)
        {
            this.Cat = cat;
        }

        /// <summary>
        /// Gets Cat.
        /// </summary>
        public Cat Cat
        {
            get { return this.cat; }
            protected set
            {
                this.cat = value;
                this.Name = this.cat.Name;
                this.Description = this.cat.Description;
                // Northing and easting are converted to projected units and shown with the display
                // distance format.
                this.Northing = this.cat.Projected2D.Northing.ToProjected2D().ToString(Length.DisplayDistanceFormat);
                this.Easting = this.cat.Projected2D.Easting.ToProjected2D().ToString(Length.DisplayDistanceFormat);
                // Depth is derived from Elevation through Inverse and ToElevation, not read from
                // cat.Depth, and uses the elevation display format.
                this.Depth = this.cat.Elevation.Inverse().ToElevation().ToString(Length.DisplayElevationFormat);
                this.Heading = this.cat.Heading.ToString();
            }
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                // Each setter raises PropertyChanged only when the string actually changes.
                if (value != this.name)
                {
                    this.name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public string Description
        {
            get { return this.description; }
            set
            {
                if (value != this.description)
                {
                    this.description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        public string Northing
        {
            get { return this.northing; }
            set
            {
                if (value != this.northing)
                {
                    this.northing = value;
                    this.OnPropertyChanged("Northing");
                }
            }
        }

        public string Easting
        {
            get { return this.easting; }
            set
            {
                if (value != this.easting)
                {
                    this.easting = value;
                    this.OnPropertyChanged("Easting");
                }
            }
        }

        public string Depth
        {
            get { return this.depth; }
            set
            {
                if (value != this.depth)
                {
                    this.depth = value;
                    this.OnPropertyChanged("Depth");
                }
            }
        }

        public string Heading
        {
            get { return this.heading; }
            set
            {
                if (value != this.heading)
                {
                    this.heading = value;
                    this.OnPropertyChanged("Heading");
                }
            }
        }
    }

    /// <summary>
    /// Tool pane, docked left, that lists the provider's cats and rebuilds the whole list on every
    /// CatsChanged event.
    /// </summary>
    [Export]
    public class CatsViewModel : Tool
    {
        private ICatsProvider catsProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="CatsViewModel" /> class.
        /// </summary>
        /// <param name="catsProvider">The cats provider.</param>
        /// <exception cref="ArgumentNullException">catsProvider</exception>
        [ImportingConstructor]
        public CatsViewModel(ICatsProvider catsProvider)
        {
            // A null provider fails here; UpdateCatViewModels dereferences it without a check.
            if (catsProvider == null) throw new ArgumentNullException();

            this.DisplayName = Strings.Cats;
            // The collection must exist before CatsProvider is assigned, because that setter fills
            // it at once.
            this.CatVMs = new AddRangeObservableCollection<CatViewModel>();
            this.CatsProvider = catsProvider;
        }

        #region Properties & Indexers

        private ICatsProvider CatsProvider
        {
            get { return this.catsProvider; }
            // There is no equality check, so reassigning the same provider unsubscribes and
            // resubscribes, which leaves a single handler. A non-null provider also triggers an
            // immediate rebuild.
            set
            {
                if (this.catsProvider != null)
                {
                    this.catsProvider.CatsChanged -= this.OnCatsChanged;
                }
                this.catsProvider = value;
                if (this.catsProvider != null)
                {
                    this.catsProvider.CatsChanged += this.OnCatsChanged;
                    this.UpdateCatViewModels();
                }
            }
        }

        /// <summary>
        /// Gets CatVMs.
        /// </summary>
        public AddRangeObservableCollection<CatViewModel> CatVMs { get; protected set; }

        #endregion

        #region Event Handlers

        private void OnCatsChanged(object sender, EventArgs e)
        {
            this.UpdateCatViewModels();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Clears first and then adds everything in one AddRange call, so a provider that returns
        /// null Cats leaves the list empty. The Cats property is read twice.
        /// </summary>
        private void UpdateCatViewModels()
        {
            this.CatVMs.Clear();

            if (this.catsProvider.Cats != null)
            {
                List<CatViewModel> vms = new List<CatViewModel>();
                foreach (var cat in this.catsProvider.Cats)
                {
                    vms.Add(new CatViewModel(cat));
                }
                this.CatVMs.AddRange(vms);
            }
        }
        #endregion

        #region Base Class Overrides

        protected override void OnDeactivate(bool close)
        {
            // Only a real close detaches from the provider. A plain deactivation keeps listening,
            // so the list stays current while the pane is hidden.
            if (close)
            {
                this.CatsProvider = null;
            }
            base.OnDeactivate(close);
        }
        public override PaneLocation PreferredLocation
        {
            get
            {
                return PaneLocation.Left;
            }
        }
        #endregion
    }
}
