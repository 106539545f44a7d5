/*
 * Builds the columns and rows of an editable grid for a fire-door composite scenario. Setting the
 * variant runs Update, which reads the door count, refills the shared column collection and
 * creates one row model per door combination. Each row holds one record per door, and those
 * records read and write probabilities in the variant by a flat index. Editing a probability or
 * picking a scenario in a row calls the row's OnScenarioChanged, which stores the scenario in the
 * variant and hands the variant to OnScenarioSelected. Scenarios should be added with AddScenario
 * before Update so rows can preselect their scenario.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using rsk.Objects;

using telrara.Utils;

using System.Linq;

using System.Collections.ObjectModel;

using System.Windows.Controls;

using System.Windows.Data;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;

using rsk.Helpers;

using telrara.Buses;

namespace rsk.Views
{
    internal class CIncidentsModelView : INotifyPropertyChanged
    {
        /// <summary>
        /// One shared list of choices; every row's scenario combo box uses this same instance as
        /// its ItemsSource, so additions show in all rows.
        /// </summary>
        public ObservableCollection<CScenarioViewModel> Scenarios { get; set; } =
            new ObservableCollection<CScenarioViewModel>();

        List<CIncidentViewModel> _Variants = new List<CIncidentViewModel>();
        ObservableCollection<DataGridColumn> _ColumnCollection = 
            new ObservableCollection<DataGridColumn>();

        /// <summary>
        /// Read by every door record and row callback made in Update; replaced only through
        /// SetVariant.
        /// </summary>
        IFireDoorsCompositeScenario _Variant;

        public new event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when Object.Equals reports a change, so assigning the same
        /// list or collection instance raises nothing.
        /// </summary>
        public virtual bool SetProperty<T>(ref T storage, T value,
            [CallerMemberName] string propertyName = null)
        {
            if (Object.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void AddScenario(IScenario scenario)
        {
            Scenarios.Add(new CScenarioViewModel { Scenario = scenario });
        }

        /// <summary>
        /// Wraps a scenario for display in the combo box; ScenarioName gives an empty string while
        /// Scenario is null.
        /// </summary>
        public class CScenarioViewModel
        {
            public string ScenarioName
            {
                get
                {
                    if (Scenario is not null) return Scenario.getName();

                    return String.Empty;
                }
            }

            public IScenario Scenario { get; set; } = default!;
        }

        /// <summary>
        /// One cell group of a row: a door's open state and its probability, which is stored in
        /// Variant rather than in this record.
        /// </summary>
        public class CDoorDataRecord
        {
            public string Name { get; set; } = default!;
            public bool IsOpen { get; set; }


            public string IsOpenString
            {
                get
                {
                    return IsOpen ? LocalizerBus.getL("IsOpened") : LocalizerBus.getL("IsClosed");
                }
            }

            /// <summary>
            /// Reads and writes go straight to the variant at Index, so the grid always shows the
            /// variant's current value; a write then makes the owning row refresh its totals and
            /// re-send its scenario.
            /// </summary>
            public double P
            {
                get
                {
                    return Variant.GetProbability(Index);
                }

                set
                {
                    Variant.SetProbability(Index, value);
                    Model.UpdateR();
                }
            }

            public IFireDoorsCompositeScenario Variant { get; internal set; } = default!;
            public CIncidentViewModel Model { get; set; } = default!;

            /// <summary>
            /// Stays -1 until Update sets it to the row number times the door count plus the door
            /// number.
            /// </summary>
            public int Index { get; set; } = -1;
        }

        public class CIncidentViewModel : INotifyPropertyChanged
        {
            public new event PropertyChangedEventHandler PropertyChanged;
            public virtual bool SetProperty<T>(ref T storage, T value,
                [CallerMemberName] string? propertyName = null)
            {
                if (Object.Equals(storage, value)) return false;
                storage = value;
                RaisePropertyChanged(propertyName);
                return true;
            }

            public void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }


            #region Основные поля варианта
            public string Name { get; set; } = default!;
            public List<CDoorDataRecord> Doors { get; set; } = new List<CDoorDataRecord>();

            /// <summary>
            /// Product of the probabilities of all doors in the row, so with P values 0.5 and 0.2
            /// it is 0.1; with no doors it stays 1.0.
            /// </summary>
            public double ConditionalProbability
            {
                get
                {
                    Double r = 1.0;

                    Doors.ForEach(x => { r *= x.P; });
                    return r;
                }
            }

            /// <summary>
            /// Shows "---" until a scenario is selected, then the scenario's own individual risk
            /// text.
            /// </summary>
            public string R
            {
                get
                {
                    String rString = "---";

                    if (SelectedScenario != null && SelectedScenario.Scenario != null)
                        return SelectedScenario.Scenario.getIndividualRiskString();

                    return rString;
                }
            }
            #endregion


            #region Основные поля 
            CScenarioViewModel _Scenario = default!;
            public CScenarioViewModel SelectedScenario
            {
                get
                {                    
                    return _Scenario;
                }

                // FDSFileName and R are raised and OnScenarioChanged is called even when the same
                // scenario is assigned again, because only SetProperty compares values.
                set
                {
                    this.SetProperty(ref _Scenario, value);

                    RaisePropertyChanged(nameof(FDSFileName));
                    RaisePropertyChanged(nameof(R));

                    // OnScenarioChanged must be assigned before a non-null scenario is set, since
                    // it is invoked without a null check.
                    if(_Scenario is not null)
                        OnScenarioChanged(Index, _Scenario.Scenario);
                }
            }

            public Action<int, IScenario> OnScenarioChanged { get; set; } = default!;
            #endregion


            #region FDSFileName

            public string FDSFileName
            {
                get
                {
                    if (SelectedScenario != null && SelectedScenario.Scenario != null)
                        return SelectedScenario.Scenario.FdsFileName;

                    return String.Empty;
                }
            }

            public Byte Index { get; internal set; } = default!;
            #endregion

            /// <summary>
            /// Called by a door record after its probability changes: refreshes both derived
            /// columns and re-sends the row's scenario so the variant and the OnScenarioSelected
            /// listener see the edit.
            /// </summary>
            public void UpdateR()
            {
                RaisePropertyChanged(nameof(R));
                RaisePropertyChanged(nameof(ConditionalProbability));

                if (_Scenario is not null)
                    OnScenarioChanged(Index, _Scenario.Scenario);
            }
        }

        public List<CIncidentViewModel> Variants
        {
            get { return _Variants; }
            set { SetProperty(ref _Variants, value); }
        }

        public ObservableCollection<DataGridColumn> ColumnCollection
        {
            get { return _ColumnCollection; }
            private set { SetProperty(ref _ColumnCollection, value); }
        }

        /// <summary>
        /// Setting this rebuilds the grid through SetVariant and raises no PropertyChanged for
        /// Variant itself.
        /// </summary>
        public IFireDoorsCompositeScenario? Variant
        {
            get { return _Variant; }
            set { SetVariant(value); }
        }

        /// <summary>
        /// Invoked from every row callback, including while Update preselects scenarios, so it must
        /// be set before Variant whenever a preselection can match.
        /// </summary>
        public Action<IFireDoorsCompositeScenario?> OnScenarioSelected { get; internal set; }=default!;

        public void SetVariant(IFireDoorsCompositeScenario? variant)
        {
            _Variant = variant;
            Update();
        }

        /// <summary>
        /// Rebuilds everything from the current variant; with no variant or zero doors the columns
        /// are cleared and the rows become an empty list.
        /// </summary>
        public void Update()
        {
            List<CIncidentViewModel> variants = new List<CIncidentViewModel>();

            // The existing collection is cleared and refilled in place, so the grid sees the
            // column changes through collection notifications while the final ColumnCollection
            // assignment raises nothing.
            ObservableCollection<DataGridColumn> columns = _ColumnCollection;
            columns.Clear();

            if (Variant != null && Variant.FireDoorCount > 0)
            {
                var scenarios = Variant.Scenarios;

                Byte n = (Byte)Variant.FireDoorCount;
                // Row count as returned by the Power extension for 2 and the door count; each row
                // is one combination of door states.
                Int32 m = 2.Power(n);

                columns.Add(new DataGridTextColumn
                {
                    IsReadOnly = true,
                    Header = $"{("№")}",
                    Binding = new Binding($"Name"),
                });

                // Each door gets two columns whose bindings index into the row's Doors list, for
                // example door 0 binds to Doors[0].IsOpenString and Doors[0].P.
                for (Byte d = 0; d < n; d++)
                {
                    var dabc = d + 1;

                    columns.Add(new DataGridTextColumn
                    {
                        IsReadOnly = true,
                        Header = $"{LocalizerBus.getL("Door")} {dabc}",
                        Binding = new Binding($"Doors[{d}].IsOpenString"),
                    });
                    // The only editable column; two-way binding writes through CDoorDataRecord.P,
                    // and the current culture makes parsing follow the user's decimal separator.
                    columns.Add(new DataGridTextColumn
                    {
                        FontStyle = FontStyles.Italic,
                        FontWeight = FontWeights.Bold,
                        IsReadOnly = false,
                        Header = $"P{dabc}",
                        Binding = new Binding($"Doors[{d}].P")
                        {
                            ConverterCulture = Thread.CurrentThread.CurrentCulture,
                            Mode = BindingMode.TwoWay,
                        }
                    });

                    // Last() is the probability column just added, so only editable cells get the
                    // hover colour.
                    addColorOnMouseOver(columns.Last());
                }

                columns.Add(new DataGridTextColumn
                {
                    IsReadOnly = true,
                    Header = LocalizerBus.getL("ConditionalProbability") ?? "",
                    Binding = new Binding($"ConditionalProbability")
                    {
                        ConverterCulture = Thread.CurrentThread.CurrentCulture,
                    },
                });

                #region Колонка для харастеристич индивидуал риска сценария
                columns.Add(new DataGridTextColumn
                {
                    IsReadOnly = true,
                    Header = LocalizerBus.getL("R для сценария") ?? "",
                    Binding = new Binding($"R")
                });

                #endregion

                #region Колонка со сценариями

                // Built from a FrameworkElementFactory because each cell needs its own combo box
                // bound to the row's SelectedScenario.
                DataGridTemplateColumn combobox = new DataGridTemplateColumn();

                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(ComboBox));
                factory.SetValue(ComboBox.IsEditableProperty, false);
                factory.SetValue(ComboBox.ItemsSourceProperty, Scenarios);
                // The PropertyChanged trigger pushes a new selection to the row at once, which
                // immediately stores it in the variant.
                factory.SetBinding(ComboBox.SelectedItemProperty,
                    new Binding("SelectedScenario")
                    {
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    });
                factory.SetValue(ComboBox.DisplayMemberPathProperty, "ScenarioName");
                DataTemplate itemTemplate = new DataTemplate();
                itemTemplate.VisualTree = factory;

                combobox.Header = $"{LocalizerBus.getL("Scenario")}";
                combobox.CellTemplate = itemTemplate;
                columns.Add(combobox);

                columns.Add(new DataGridTextColumn
                {
                    IsReadOnly = true,
                    Header = $"{LocalizerBus.getL("FDSFileName")}",
                    Binding = new Binding($"FDSFileName")
                    {
                        Mode = BindingMode.OneWay,
                    },
                    Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                });
                #endregion

                UInt32 o = 0;
                for (Int32 t = 0; t < m; t++)
                {
                    Byte fds = (byte)(t + 1);

                    // The row callback reads the Variant property when it runs, not when the row
                    // is created, and passes the row Index as the scenario slot.
                    var model = new CIncidentViewModel
                        {
                            Index = (Byte)t,
                            Name = $"{fds}",
                            OnScenarioChanged = delegate (int no, IScenario scenario)
                            {
                                Variant.SetScenario(no, scenario);
                                OnScenarioSelected(Variant);
                            },

                        };

                    variants.Add(model);


                    #region Добавление сценариев
                    IScenario? scenario = null;

                    // Row t takes the variant's t-th scenario when there is one; it is matched by
                    // reference against Scenarios, and no match leaves the row with a null
                    // selection.
                    if (scenarios.Count() > t)
                        scenario = scenarios.ElementAt(t);

                    // A successful match runs the row's OnScenarioChanged right away, so the
                    // variant receives the scenario again and OnScenarioSelected is called during
                    // Update.
                    if (scenario is not null)
                        model.SelectedScenario = Scenarios.FirstOrDefault(x => x.Scenario == scenario);
                    #endregion

                    for (Byte t2 = 0; t2 < n; t2++)
                    {
                        fds = (byte)(t2 + 1);

                        // Index is t * n + t2; with 3 doors, row 2 and door 1 give probability
                        // slot 7.
                        model.Doors.Add(new CDoorDataRecord
                        {
                            Model = model,
                            Name = $"{LocalizerBus.getL("Door")} {fds}",
                            IsOpen = FireDoorVariantHelper.IsDoorOpen(o, t2),
                            Index = t * n + t2,
                            Variant = Variant,
                        });
                    }

                    o++;
                }
            }

            // Variants always gets a new list, so its PropertyChanged is raised and the grid
            // reloads its rows.
            Variants = variants;
            ColumnCollection = columns;
        }

        /// <summary>
        /// Adds a hover trigger to the column's cell style; columns built in Update have no style
        /// yet, so a new DataGridCell style is created.
        /// </summary>
        protected void addColorOnMouseOver(DataGridColumn column)
        {
            var style = column.CellStyle;
            if (style == null) 
                style = new Style(typeof(DataGridCell));

            style.Triggers.Add(new Trigger
            {
                Property = UIElement.IsMouseOverProperty,
                Value = true,
                Setters =
                {
                    new Setter
                    {
                        Property = Control.BackgroundProperty,
                        Value = Brushes.LightGreen
                    }
                }
            });
            column.CellStyle = style;
        }
    }
}
