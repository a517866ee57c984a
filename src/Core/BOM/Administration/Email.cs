namespace TrackIt.Core.BOM.Administration
{
    /// <summary>
    /// An e-mail address.
    /// </summary>
    public class Email
    {
        /// <summary>Gets or sets the address.</summary>
        public string Address { get; set; }
    }
}
