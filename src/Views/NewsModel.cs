/*
 * Tracks an RSS news feed for the dock. NewsModel reads the feed address from theme settings,
 * loads the feed into an XmlDataProvider for display, and publishes the count of unseen items
 * through NotifyNewsCount. RssFeed does the counting by comparing item dates with the stored
 * latest-news date. A feed setting of "-1" turns off both loading and counting. The constructor
 * runs Init with DockLoaded false, so it only computes the count until NewsWindow sets the flag
 * and calls Init again. Every failure is swallowed and leaves earlier values in place.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;
using System.Xml;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views.Themes;
using System.Linq;
using System.ServiceModel.Syndication;
namespace Ixvira.SmartRevit.Views
{
    public class NewsModel : INotifyPropertyChanged
    {
        #region Data
        private XmlDataProvider _newsSource;
        private string _newsFeed = "";
       
        private int _newNewsItems = 0;
        /// <summary>
        /// NewsWindow sets this to true before it calls Init. While it is false, Init skips
        /// building NewsSource.
        /// </summary>
        public bool DockLoaded=false;

        #endregion Data

        public NewsModel()
        {
            Init();
        }

        public void Init()
        {
            try
            {
                if (ThemeManager.GetValue("RssNewsFeed") != "-1")
                {
                    if (DockLoaded == true)
                    {
                        _newsFeed = ThemeManager.GetValue("RssNewsFeed");
                        _newsSource = new XmlDataProvider();

                        _newsSource.Source = new Uri(_newsFeed, UriKind.RelativeOrAbsolute);
                        _newsSource.XmlNamespaceManager = new XmlNamespaceManager(new NameTable());
                        _newsSource.XmlNamespaceManager.AddNamespace("atom", "http://www.w3.org/2005/Atom");
                        _newsSource.XmlNamespaceManager.AddNamespace("content", "http://purl.org/rss/1.0/modules/content/");
                        _newsSource.XPath = ThemeManager.GetXPATH();

                        XmlDocument document = new XmlDocument();
                        // The feed is read synchronously and the loaded document is given to the
                        // provider. The provider's XPath and namespace prefixes then select the
                        // items shown.
                        using (var reader = XmlSerializerUtils.CreateXmlReader(_newsFeed))
                        {
                            document.Load(reader);
                        }

                        _newsSource.Document = document;
                    }
                    CalculateNewItems();
                }

            }
            catch { }
        }

        public void CalculateNewItems()
        {
            try
            {
                if (ThemeManager.GetValue("RssNewsFeed") != "-1")
                {
                    //Load RSS feed 
                    RssFeed myFeed = new RssFeed(ThemeManager.GetValue("RssNewsFeed"), OptionsController.GetLattestNewsDate().ToString());
                    // Assigning through the property raises PropertyChanged, so bindings on
                    // NotifyNewsCount refresh. RssFeed catches its own failures, which leaves this
                    // count at 0.
                    NotifyNewsCount = myFeed.NewItemsCount;
                }
            }
            catch
            { }
        }
        public int NotifyNewsCount
        {
            get { return _newNewsItems; }
            set
            {
                _newNewsItems = value;
                OnPropertyChanged("NotifyNewsCount");
            }
        }
        public XmlDataProvider NewsSource
        {
            get { return _newsSource; }
            set { _newsSource = value; }
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged implementation
    }

    public class RssFeed
    {
        public string Url { get; set; }
        public string LastUpdated { get; set; }
        public int NewItemsCount { get; set; }

        public RssFeed()
        { 
        
        }


        /// <summary>
        /// If reading or parsing the feed fails, the error is caught, NewItemsCount stays 0 and
        /// LastUpdated keeps the value passed in.
        /// </summary>
        public RssFeed(string url, string lastUpdated)
        {

            try
            {
                this.Url = url;
                this.LastUpdated = lastUpdated;
                this.NewItemsCount = 0;


                using (var reader = XmlSerializerUtils.CreateXmlReader(url))
                {
                    //Load RSS feed  
                    SyndicationFeed feed = SyndicationFeed.Load(reader);
                    this.RefreshNewItemsCount(feed);
                }
            }
            catch
            { 
            
            }

        }

        public void RefreshNewItemsCount(SyndicationFeed feed)
        {
            // LastUpdated must parse as a date in the current culture. It comes from a DateTime's
            // ToString, so both sides use the same culture.
            DateTime lastUpdateDate = DateTime.Parse(this.LastUpdated);
            int newItemsCount = 0;



            foreach (SyndicationItem item in feed.Items)
            {
                //check item last update time or item publish time with last update time.  
                if (item.LastUpdatedTime > lastUpdateDate || item.PublishDate > lastUpdateDate)
                {
                    // Example: the stored date is 1 March, and items were published on 28
                    // February, 2 March and 5 March with no update times; the count is 2. An item
                    // counts once even when both of its dates are newer.
                    newItemsCount++;
                }
            }

            try
            {
                // Max throws on an empty feed, and the catch then keeps LastUpdated at its input.
                // Items with no update time contribute DateTimeOffset.MinValue.
                this.LastUpdated = feed.Items.Max(x => x.LastUpdatedTime).ToString();
            }
            catch
            { }

            //set new item count  
            this.NewItemsCount = newItemsCount;
        }  
    }

}
