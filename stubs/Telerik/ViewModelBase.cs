// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.ViewModelBase): only what DrateVan calls.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// 视图模型基类：以属性表达式发出 PropertyChanged。
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Telerik's ViewModelBase also raises the event by a name string; this stub does not.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            string name = ((MemberExpression)propertyExpression.Body).Member.Name;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
