/*
 * Base class for bindable properties that raises PropertyChanged by name; Set assigns a backing
 * field and raises the event only when the new value differs.
 */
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
            // Copying to a local keeps the null check and the call on the same delegate, even if a
            // handler unsubscribes in between.
            var propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /*============================< public イベントハンドラ >====================*/

        /// <summary>
        /// Stores the value and announces name, only when the value changes.
        /// </summary>
        protected void Set<T>(ref T field, T value, string name)
        {
            // object.Equals handles nulls, so assigning null to a field that is already null
            // raises nothing.
            if (!Equals(field, value))
            {
                field = value;
                RaisePropertyChanged(name);
            }
        }
 
    }
}
