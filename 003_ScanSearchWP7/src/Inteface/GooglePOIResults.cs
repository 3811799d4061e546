using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace ScanSearchWP7.Inteface
{
    /// <summary>
    /// The answer of Google local search, read with DataContractJsonSerializer:
    /// { "responseData": { "results": [ ... ] } }.
    /// </summary>
    [DataContract]
    public class GooglePOIResults
    {
        [DataMember]
        public GoogleResponseData responseData { get; set; }
    }

    [DataContract]
    public class GoogleResponseData
    {
        [DataMember]
        public List<GoogleResult> results { get; set; }
    }

    /// <summary>
    /// One place. The service sends the coordinates as JSON strings ("47.6"); lat and lng are
    /// those texts as numbers.
    /// </summary>
    [DataContract]
    public class GoogleResult
    {
        [DataMember(Name = "lat")]
        public string latText { get; set; }
        [DataMember(Name = "lng")]
        public string lngText { get; set; }
        [DataMember]
        public string titleNoFormatting { get; set; }
        [DataMember]
        public string streetAddress { get; set; }
        [DataMember]
        public List<GooglePhoneNumber> phoneNumbers { get; set; }

        public double lat { get { return double.Parse(latText, CultureInfo.InvariantCulture); } }
        public double lng { get { return double.Parse(lngText, CultureInfo.InvariantCulture); } }
    }

    [DataContract]
    public class GooglePhoneNumber
    {
        [DataMember]
        public string number { get; set; }
    }
}
