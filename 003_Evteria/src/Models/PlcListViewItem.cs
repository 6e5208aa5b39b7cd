/*
 * Wraps a PlcModel for a list row, reading its ID and nickname through it and holding an image
 * resource id that starts as the info icon.
 */
using Communication.Models;
using System;

namespace Evteria.Models
{
    [Serializable]
    public class PlcListViewItem
    {
        public PlcModel PlcModel { get; set; }
        /// <summary>
        /// The setter discards its value, so Id always reflects PlcModel.ID; reading Id or Name
        /// throws if PlcModel is null.
        /// </summary>
        public int Id { get { return PlcModel.ID; } set { } }
        public string Name { get { return PlcModel.NickName; } }

        public int ImageResource { get { return _imageSource; } set { _imageSource = value; } }

        private int _imageSource;

        public PlcListViewItem(PlcModel pPlcModel)
        {
            PlcModel = pPlcModel;
            ImageResource = Resource.Drawable.infoIcon;
        }
    }
}
