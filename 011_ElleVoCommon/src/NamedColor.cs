/*
 * Wraps each WPF Colors entry with a spaced display name for binding. The static constructor
 * reflects the entries once into a shared array. GetNamedColor looks an entry up by display name
 * or colour value and falls back to the array's first entry when nothing matches.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common
{
    public class NamedColor : BindableObject
	{
        private static NamedColor[] nclrs;


        public static NamedColor GetNamedColor(string str)
        {
            // Compares against the spaced display name, so "Alice Blue" matches and "AliceBlue"
            // does not.
            var foo = nclrs.Where(nc => nc.Name == str);
            if (foo.Count() > 0)
            {
                return foo.First();
            }
            return nclrs[0];
        }

        public static NamedColor GetNamedColor(Color color)
        {
            // Several Colors entries can share one value; the first of them in the array is
            // returned.
            var foo = nclrs.Where(nc => nc.Color == color);
            if (foo.Count() > 0)
            {
                return foo.First();
            }
            return nclrs[0];
        }
        
        static NamedColor()
        {
            PropertyInfo[] pi = typeof(Colors).GetProperties();
            nclrs = new NamedColor[pi.Length];

            for (int i = 0; i < pi.Length; i++)
                nclrs[i] = new NamedColor(pi[i].Name, (Color)pi[i].GetValue(null, null));
        }
        private Color clr;
        private string str;

        private NamedColor(string str, Color clr)
        {
            this.str = str;
            this.clr = clr;
        }

        public static NamedColor[] All { get { return nclrs; } }

        public Color Color { get { return clr; } }
        public Brush Brush { get { return new SolidColorBrush(clr); } }

        /// <summary>
        /// Inserts a space before each uppercase letter after the first, so AliceBlue becomes Alice
        /// Blue; the name is rebuilt on every read.
        /// </summary>
        public string Name
        {
            get
            {
                string name = str[0].ToString();

                for (int i = 1; i < str.Length; i++)
                    name += (char.IsUpper(str[i]) ? " " : "") + str[i].ToString();

                return name;
            }
        }

        public void UpdateView()
        {
            // An empty property name signals that every property changed.
            base.NotifyOfPropertyChange("");
        }
    }
}
