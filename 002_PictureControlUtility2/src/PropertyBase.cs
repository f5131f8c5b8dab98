using System.ComponentModel;
using System.Windows;

namespace PictureControlUtility2
{
    public class PropertyBase : DependencyObject, INotifyPropertyChanged
    {
        /*===========================================================================
         * public イベントハンドラ
         *===========================================================================*/
        // INotifyPropertyChanged 実装
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更時に発生するイベントを発生させる
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        public void RaisePropertyChanged(string propertyName)
        {
            var propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /*============================< public イベントハンドラ >====================*/
 
    }
}
