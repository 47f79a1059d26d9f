using System;
using System.ComponentModel;

namespace Plugin.App.Wpf.Models
{
    /// <summary>
    /// Базовая модель окна: уведомление об изменении свойств и освобождение ресурсов
    /// </summary>
    public abstract class BaseModel : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Модель представления окна
        /// </summary>
        public object ViewModel { get; set; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            Dispose(true);
            // There is no finalizer here. SuppressFinalize matters only for subclasses that add
            // one.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Managed references are cleared only on an explicit Dispose, not from a
                // finalizer.
                ViewModel = null;
            }
        }
    }
}
