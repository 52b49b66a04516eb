using System;
using System.Collections.Generic;
using SDrawing = System.Drawing;


namespace Infragistics.Documents.Reports.Graphics
{
    /// <summary>
    /// ColorBlendEntry
    /// </summary>
    internal class ColorBlendEntry : SealableBase
    {
        #region Members
        private Color _color;
        private float _position;
        #endregion //Members

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ColorBlendEntry"/> class.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="position">The position.</param>
        public ColorBlendEntry(Color color, float position)
        {
            // The constructor rejects a null color, so an entry never holds a null color and
            // Equals can call _color.Equals without a null check.
            if (color == null) throw new ArgumentNullException("color");
            this._color = color;
            this._position = position;
        }
        #endregion //Constructor

        #region Properties
        #region Public
        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public Color Color
        {
            get { return this._color; }
            set 
            {
                // The sealed check runs before the null check, so a sealed entry reports the seal
                // error even when it is given null.
                SealableBase.VerifyNotSealed(this);
                if (value == null)
                    throw new ArgumentNullException();
                this._color = value; 
            }
        }


        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public float Position
        {
            get { return this._position; }
            set
            {
                SealableBase.VerifyNotSealed(this);
                this._position = value;
            }
        }
        #endregion //Public
        #endregion //Properties

        #region Methods
        #region Public
        /// <summary>
        /// Creates a deep copy of the ColorBlendEntry instance.
        /// </summary>
        public ColorBlendEntry Clone()
        {
            // The clone shares the same Color object and is never sealed, even when this entry is.
            return new ColorBlendEntry(this._color, this._position);
        }

        /// <summary>
        /// Indicates whether the current ColorBlendEntry entry is equal to another ColorBlendEntry.
        /// </summary>
        /// <param name="entry">A ColorBlendEntry instance to compare with this instance.</param>
        public bool Equals(ColorBlendEntry entry)
        {
            if (null == entry)
            {
                return false;
            }

            if (object.ReferenceEquals(entry, this))
            {
                return true;
            }

            // Positions are compared exactly, so 0.5f and 0.50001f count as different entries.
            return this._color.Equals(entry.Color) && this._position == entry.Position;
        }
        #endregion //Public
        #endregion
    }

    /// <summary>
    /// ColorBlend
    /// </summary>
    internal class ColorBlend : List<ColorBlendEntry>, ISealable
    {
        #region Members
        private Boolean _sealed;

        #endregion //Members

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ColorBlend"/> class.
        /// </summary>
        public ColorBlend()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ColorBlend"/> class.
        /// </summary>
        /// <param name="blend">The blend.</param>
        public ColorBlend(SDrawing.Drawing2D.ColorBlend blend)
        {
            if (blend == null)
                throw new ArgumentNullException("blend");

            // The loop assumes Positions is at least as long as Colors; a shorter array throws
            // IndexOutOfRangeException.
            int length = blend.Colors.Length;
            for (int count = 0; count < length; count++)
            {
                Color color = new Color(blend.Colors[count]);
                float position = blend.Positions[count];
                this.Add(color, position);
            }
        }
        #endregion //Constructor

        #region Methods
        #region Public
        /// <summary>
        /// Add a ColorBlendEntry to the collection.
        /// </summary>
        /// <param name="color">A color</param>
        /// <param name="position">A position</param>
        public void Add(Color color, float position)
        {
            // Both Add and Insert create the entry themselves, so each stored entry is new and can
            // be sealed independently.
            SealableBase.VerifyNotSealed(this);
            base.Add(new ColorBlendEntry(color, position));
        }
        
        /// <summary>
        /// Performs a deep copy of this ColorBlend instance.
        /// </summary>
        /// <remarks>
        /// This method will return a copy of this ColorBlend instance, which will be a copy of
        /// this instance and all its child elements.
        /// </remarks>
        /// <returns>Deep copy of this instance.</returns>
        public ColorBlend Clone()
        {
            // The copy stays unsealed whatever the state of this instance.
            ColorBlend instance = new ColorBlend();

            foreach ( ColorBlendEntry entry in this)
            {
                // The clone is built from unsealed copies and is itself unsealed, so the copy can
                // be edited even when the source is sealed.
                instance.Add(entry.Clone());
            }

            return instance;
        }

        /// <summary>
        /// Completes the color blend if it doesn't already exist.
        /// </summary>
        /// <returns>A new ColorBlend instance containing the original entries and, where missing, entries at positions 0 and 1.</returns>
        /// <remarks>
        /// If the Position of the first entry is not zero, a new entry with the first entry's
        /// color is added at position zero. All entries are then cloned into the returned
        /// instance. If the Position of the last entry is not 1, a new entry with the last
        /// entry's color is added at position 1.
        /// </remarks>
        public ColorBlend Complete()
        {
            ColorBlend blend = new ColorBlend();

            // An empty blend throws ArgumentOutOfRangeException here. Example: entries at 0.2 and
            // 0.7 produce entries at 0, 0.2, 0.7 and 1, with the ends taking the first and last
            // colors.
            if ( this[0].Position != 0.0f )
            {
                blend.Add(this[0].Color, 0.0f);
            }

            // Entries are added as clones, so sealing the result does not seal this blend's
            // entries.
            foreach ( ColorBlendEntry entry in this)
            {
                blend.Add(entry.Clone());
            }

            // Only the first and last positions are checked; entries are assumed to be sorted by
            // position already.
            if (this[this.Count - 1].Position != 1.0f)
            {
                blend.Add(this[this.Count - 1].Color, 1.0f);
            }

            return blend;
        }
        

        /// <summary>
        /// Insert a ColorBlendEntry to the collection.
        /// </summary>
        /// <param name="index">index</param>
        /// <param name="color">A color</param>
        /// <param name="position">A position</param>
        public void Insert(int index, Color color, float position)
        {
            SealableBase.VerifyNotSealed(this);
            base.Insert(index, new ColorBlendEntry(color, position));
        }

        /// <summary>
        /// Indicates whether the current ColorBlend is equal to another ColorBlend instance.
        /// </summary>
        /// <param name="blend">A ColorBlend instance to compare with this instance.</param>
        public bool Equals(ColorBlend blend)
        {
            if (null == blend)
            {
                return false;
            }

            if (object.ReferenceEquals(blend, this))
            {
                return true;
            }

            if (blend.Count != this.Count)
            {
                return false;
            }

            int count = 0;
            foreach ( ColorBlendEntry entry in this )
            {
                // Entries are compared in order, so the same entries in a different order count as
                // unequal.
                if (!entry.Equals(blend[count]))
                {
                    return false;
                }
                count++;
            }

            return true;
        }

        /// <summary>
        /// Locks the instance against modification.
        /// </summary>
        /// <remarks>
        /// Attemps to modify a locked instance will cause an InvalidOperationException
        /// to be thrown.
        /// </remarks>
        public void Seal()
        {
            // The flag is set before the entries are sealed, so no entry can be added partway
            // through sealing, and each existing entry is then locked against edits.
            this._sealed = true;
            foreach ( ColorBlendEntry entry in this)
            {
                entry.Seal();
            }
        }
        #endregion //Public
        #region Internal

        /// <summary>
        /// .Net specific - returns native color blend
        /// </summary>
        internal SDrawing.Drawing2D.ColorBlend ToNative()
        {
            int length = this.Count;
            // The native arrays are sized to the entry count, one color and one position per
            // entry, in list order.
            SDrawing.Drawing2D.ColorBlend blend = new SDrawing.Drawing2D.ColorBlend(length);

            for (int i = 0; i < length; i++)
            {
                ColorBlendEntry entry = this[i];
                blend.Colors[i] = entry.Color.ToNative();
                blend.Positions[i] = entry.Position;
            }

            return blend;
        }
        #endregion //Internal
        #endregion //Methods

        #region Properties
        #region Public
        /// <summary>
        /// ISealable interface member.
        /// IsSealed
        /// </summary>
        public bool IsSealed { get { return this._sealed;  } }
        #endregion //Public
        #endregion	
    }
}
