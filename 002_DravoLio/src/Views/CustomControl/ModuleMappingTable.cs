/*
 * A lookless control that carries two observable collections, mapping items and module map
 * parameters, plus a height value, as dependency properties for the default style keyed to this
 * type. Each property's change callback writes the new value back with SetCurrentValue, leaving
 * existing bindings attached.
 */
using DravoLio.ViewModels;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    public class ModuleMappingTable : Control
    {
        /// <summary>
        /// Accepts only ObservableCollection&lt;MappingItemObject&gt; or null. The property system
        /// rejects any other type, including a plain list.
        /// </summary>
        public static readonly DependencyProperty MappingItemsProperty =
            DependencyProperty.Register("MappingItems", typeof(ObservableCollection<MappingItemObject>), typeof(ModuleMappingTable), new PropertyMetadata(null, OnMappingItemsPropertyChanged));

        public static readonly DependencyProperty MappingParamsProperty =
            DependencyProperty.Register("MappingParams", typeof(ObservableCollection<ModuleMapParam>), typeof(ModuleMappingTable), new PropertyMetadata(null, OnMappingParamsPropertyChanged));

        /// <summary>
        /// The default is written 0.0 because a dependency property default must match the
        /// registered double type; an int 0 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty AutoMinusHeightProperty =
            DependencyProperty.Register("AutoMinusHeight", typeof(double), typeof(ModuleMappingTable), new PropertyMetadata(0.0, OnAutoMinusHeightPropertyChanged));

        static ModuleMappingTable()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModuleMappingTable), new FrameworkPropertyMetadata(typeof(ModuleMappingTable)));
        }

        public ObservableCollection<MappingItemObject> MappingItems
        {
            get { return (ObservableCollection<MappingItemObject>)this.GetValue(MappingItemsProperty); }
            set { this.SetValue(MappingItemsProperty, value); }
        }

        public ObservableCollection<ModuleMapParam> MappingParams
        {
            get { return (ObservableCollection<ModuleMapParam>)this.GetValue(MappingParamsProperty); }
            set { this.SetValue(MappingParamsProperty, value); }
        }

        /// <summary>
        /// This class only stores the number and does no calculation with it.
        /// </summary>
        public double AutoMinusHeight
        {
            get { return (double)this.GetValue(AutoMinusHeightProperty); }
            set { this.SetValue(AutoMinusHeightProperty, value); }
        }

        private static void OnAutoMinusHeightPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ModuleMappingTable).SetCurrentValue(AutoMinusHeightProperty, (double)args.NewValue);
        }

        /// <summary>
        /// The cast cannot fail: only the registered collection type or null reaches this callback,
        /// and null casts to null.
        /// </summary>
        private static void OnMappingItemsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ModuleMappingTable).SetCurrentValue(MappingItemsProperty, (ObservableCollection<MappingItemObject>)args.NewValue);
        }

        private static void OnMappingParamsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ModuleMappingTable).SetCurrentValue(MappingParamsProperty, (ObservableCollection<ModuleMapParam>)args.NewValue);
        }
    }
}
