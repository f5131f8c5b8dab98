/*
 * Describes one product entry for display: a version number, a name and a type, each with change
 * notification. From the version it derives a selection label and visibility values.
 * RemovableDeviceInfo is a plain holder pairing a device name with a drive string.
 */
using System;
using System.Windows;

namespace PictureControlUtility2
{
    internal class ProductInfo : PropertyBase
    {
        public int PicconVersion 
        {
            set {
                if (_picconversion != value) {
                    _picconversion = value;
                    RaisePropertyChanged("PicconVersion");
                }
            }
            get {
                return _picconversion;
            }
        }

        public string ProductName {
            set {
                if (_productName != value) {
                    _productName = value;
                    RaisePropertyChanged ("ProductName");
                }
            }
            get {
                return _productName;
            }
        }

        public string ProductType {
            set {
                if (_productType != value) {
                    _productType = value;
                    RaisePropertyChanged ("ProductType");
                }
            }
            get {
                return _productType;
            }
        }

        // ------------------------------------
        // StringForSelection
        // ------------------------------------
        public string StringForSelection {
            // Computed on every read from PicconVersion and ProductName; their setters raise
            // notifications only under their own names.
            get {
                // Version 1 appends the localized text for IDS_PCU_NCP in parentheses and version
                // 2 the text for IDS_PCU_NP2. For example, name X with version 2 gives "X ( " plus
                // that text plus " )". Any other version returns the bare name.
                if (PicconVersion == 1) {
                    return String.Format ("{0} ( {1} )", ProductName, App.GetLang ().GetLocalizedString ("IDS_PCU_NCP"));
                }
                if (PicconVersion == 2) {
                    return String.Format ("{0} ( {1} )", ProductName, App.GetLang ().GetLocalizedString ("IDS_PCU_NP2"));
                }
                return ProductName;
            }
        }

        // ------------------------------------
        // NCPVisibility
        // ------------------------------------
        public Visibility NCPVisibility {
            get {
                // Returns Visible whatever the version.
                return Visibility.Visible;
            }
        }

        // ------------------------------------
        // NP2Visibility
        // ------------------------------------
        public Visibility NP2Visibility {
            get {
                // Any version other than 2 gives Hidden rather than Collapsed, so the element
                // keeps its layout space.
                if (PicconVersion == 2) {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        private int _picconversion;
        private string _productName;
        public string _productType;
    }

    /// <summary>
    /// Holds two auto-properties with no notification, so changes after creation are not reported
    /// to bindings.
    /// </summary>
    public class RemovableDeviceInfo
    {
        public string name { get; set; }
        public string drive { get; set; }
    }

}
