using System.ComponentModel;

namespace WorldClock.Models
{
    /// <summary>
    /// A city with its country and its offset from UTC in hours. DST holds the daylight saving hours
    /// the user set on a saved city.
    /// </summary>
    public class Region : INotifyPropertyChanged
    {
        public string City { get; set; }

        public string Country { get; set; }

        public double GMT { get; set; }

        private int _dst;
        public int DST
        {
            get { return _dst; }
            set
            {
                if (_dst != value)
                {
                    _dst = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("DST"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The same city and country is the same region, whatever its DST, so a city read back from
        /// the saved list still counts as already in the list.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Region;
            return other != null && other.City == City && other.Country == Country;
        }

        public override int GetHashCode()
        {
            return (City ?? string.Empty).GetHashCode() ^ (Country ?? string.Empty).GetHashCode();
        }
    }
}
