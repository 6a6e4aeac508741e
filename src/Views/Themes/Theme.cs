namespace Ixvira.SmartRevit.Views.Themes
{
    /// <summary>
    /// The dock's theme as named in the config (&lt;Theme&gt;), e.g. "AGA theme".
    /// </summary>
    public class Theme
    {
        public string Name { get; set; }
    }
}
