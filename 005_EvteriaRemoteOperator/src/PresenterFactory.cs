using System;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;

using System.Xml.Linq;
using System.Xml.Serialization;
using Evteria.RemoteAccess.Portable.Resources;
using Evteria.RemoteOperator.Presenters;
using Evteria.ComDriver;


namespace Evteria.RemoteOperator
{
    public static class PresenterFactory
    {
        /// <summary>
        /// The model lookup throws RemoteDisplayException for an unknown model or bad
        /// configuration, so a null return happens only through the else branch.
        /// </summary>
        public static Presenter getPresenter(PLC plc)
        {
            Presenter presenter = null;
            RemotePLC remotePLC;

            // Called for its out value; the returned presenter name is not used to choose the
            // presenter.
            getPresenterName(plc.Version.OPLCModel, out remotePLC);

            // Fixed to the colour presenter, so the branch below always takes the first arm.
            Utils.en_PresenterType PresenterType = Utils.en_PresenterType.GraphicColorVisionPresenter;

            if (PresenterType == Utils.en_PresenterType.GraphicColorVisionPresenter)
            {
                presenter = new GraphicColorVisionPresenter();
            }
            else
            {
                return null;
            }

            presenter.RemotePLC = remotePLC;
            return presenter;

        }

        // This function gets the relevant presenter and inflates the remotePLC member from the XML (by called getPresenter()). 
        static string getPresenterName(string PLCModel, out RemotePLC remotePLC)
        {
            String XmlFileName = getXMLFileName(PLCModel);
            return getPresenterNameFromXML(XmlFileName, out remotePLC);
        }

        private static string getPresenterNameFromXML(string XMLFileName,out RemotePLC remotePLC)
        {
            // Resource keys are the file names with dots removed, e.g. "a.xml" is looked up as
            // "axml".
            string currentXmlSchema = RemoteAccessResource.ResourceManager.GetString(XMLFileName.Replace(".",""), RemoteAccessResource.Culture);

            // Each root element must hold a presenter-name child, otherwise Value throws a
            // NullReferenceException before the count check.
            IEnumerable<String> presenter = from xelement in XDocument.Parse(currentXmlSchema).Descendants(Utils.XmlElements.PlcConfigRootElement)
                                            select xelement
                                                .Element(Utils.XmlElements.PlcConfigPresenterName)
                                                .Value;


            // Exactly one root element is accepted; zero or several are reported as bad
            // configuration.
            switch (presenter.Count())
            {
                case Constants.ZERO:
                    throw new RemoteDisplayException("'Presenter' element doesn't exist in " + XMLFileName, eRemotePlcException.BadPlcXmlConfiguration);
                case Constants.ONE:
                    // The same text is parsed a second time, by the serializer, to fill RemotePLC
                    // from the whole document.
                    using (MemoryStream xmlStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(currentXmlSchema)))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(RemotePLC));
                        remotePLC = (RemotePLC)serializer.Deserialize(xmlStream);
                    }
                    return presenter.ElementAt(Constants.ZERO).ToString();
                default:
                    throw new RemoteDisplayException("There are more than 1 'Presenter' element in the XML file " + XMLFileName, eRemotePlcException.BadPlcXmlConfiguration);
            }
        }

        // This function gets the Xml Description File Name according to the PLC Model
        private static string getXMLFileName(string PLCModel)
        {
            // Every model entry needs the file-name attribute, otherwise Value throws.
            IEnumerable<String> plcXmlName = from xelement in XDocument.Parse(RemoteAccessResource.RemoteAccessPlcModelsXML)
                                                .Descendants(Utils.XmlElements.PlcModelsPLCElement)
                                             where doesPLCModelMatch(xelement, PLCModel)  // for each plc element, check if it matches the model: 1. full equality; 2. if wildcard, StartsWith
                                             select xelement.Attribute(Utils.XmlElements.PlcModelsXmlFileName).Value;

            // A model matching two entries, including an exact entry plus an overlapping wildcard,
            // is treated as a configuration error rather than picking one.
            switch (plcXmlName.Count())
            {
                case Constants.ZERO:
                    throw new RemoteDisplayException("Unsupported Plc Model", eRemotePlcException.UnsupportedPlcModel);
                case Constants.ONE:
                    return plcXmlName.ElementAt(Constants.ZERO).ToString();
                default:
                    throw new RemoteDisplayException("There are several plc models in the XML file with the same name", eRemotePlcException.BadPlcXmlConfiguration);
            }
        }

        /// <summary>
        /// Checks if the plc model in the XML matches the plc model we're searching for.
        /// This function returns true in one of 2 cases:
        /// 1. if it full equality between the plc models.
        /// 2. if the plc model in the XML is a wildcard and the plc model we're searching for starts with this wildcard.
        /// </summary>
        /// <param name="xelement"></param>
        /// <param name="plcModel"></param>
        /// <returns></returns>
        private static bool doesPLCModelMatch(XElement xelement, string plcModel)
        {
            // The string cast yields null when the attribute is absent, so such entries use exact
            // comparison.
            if ((string)xelement.Attribute("ExpressionType")=="Wildcard")
            {
                string plcModelAttr = xelement.Attribute(Utils.XmlElements.PlcModelAttribute).Value;
                // Every star is removed, not just a trailing one, so "V1*" matches any model
                // starting with "V1".
                plcModelAttr = plcModelAttr.Replace("*", ""); // remove the star sign, if exists

                // Case-sensitive, culture-aware prefix test.
                return plcModel.StartsWith(plcModelAttr); // wildcard matches if it starts with the plcModelAttr
            }
            else // it's not a wildcard
                return xelement.Attribute(Utils.XmlElements.PlcModelAttribute).Value == plcModel;
        }

        private static int getPlcModelsXmlVersionForFileInRemoteAccess()
        {
            return getXmlVersionFromXmlDocument(XDocument.Parse(RemoteAccessResource.RemoteAccessPlcModelsXML));
        }

        private static int getXmlVersionFromXmlDocument(XDocument xmlDoc)
        {
            // Only the first child of the root is checked for a Version attribute; a missing root
            // element throws here.
            IEnumerator<XElement> xmlPlcs = xmlDoc.Element("RemoteAccessPlcsModels").Elements().GetEnumerator();
            if (xmlPlcs.MoveNext())
            {
                XElement plcModelsElement = xmlPlcs.Current;
                if (plcModelsElement.Attribute("Version") != null)
                {
                    return getVersionFromString(plcModelsElement.Attribute("Version").Value.ToString());
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        #region helpers

        private static int getVersionFromString(string versionAsString)
        {
            // version is in the following format: “4.0.1.30 “ 
            if (Regex.IsMatch(versionAsString, "^(\\d+)\\.(\\d+)\\.(\\d+)\\.(\\d+)$"))
            {
                string[] versionAsStringArr = Regex.Split(versionAsString, "^(\\d+)\\.(\\d+)\\.(\\d+)\\.(\\d+)$");
                return (Int32.Parse(versionAsStringArr[4]) +
                        Int32.Parse(versionAsStringArr[3]) * Constants.HUNDRED +
                        Int32.Parse(versionAsStringArr[2]) * Constants.TEN_THOUSAND +
                        Int32.Parse(versionAsStringArr[1]) * Constants.ONE_HUNDRED_MILLION);
            }
            // Any other format, including surrounding spaces, yields 0.
            return 0;
        }

        #endregion
    }
}
