/*
 * Holds the model objects for a report image, for fire-door composite scenarios and for the
 * manager that groups those scenarios. CDrawingBitmap keeps a bitmap in a hidden "Image" property
 * that is loaded from a file path. The first time it gets a parent, it takes the next order number
 * after its siblings. rskCompositeScenario keeps an ordered list of id/object pairs for linked
 * scenarios; after a load it replaces each stored id with the model object that has that id, and
 * drops ids that have no match. rskFireDoorsCompositeScenario adds a fire-door choice that sets
 * how many probabilities belong to each linked scenario, and UpdateQ sums each scenario's risk
 * weighted by the product of its probabilities. rskCompositeScenarioManager is the parent type
 * that variants are cast to, and it sits under a scenario manager.
 */
using System;
using System.Collections.Generic;
using telrara.Objects;
using telrara.Objects.Properties;
using telrara.Utils;
using System.Linq;
using System.Drawing;

namespace rsk.Objects
{
    public class CDrawingBitmap : CObject, IReportImage, IDrawingBitmap
    {
        /// <summary>
        /// Path of the last loaded image file; it is empty until SourcePath is assigned.
        /// </summary>
        private String _sourcePath = String.Empty;
        public String SourcePath
        {
            get { return _sourcePath; }
            // The path is stored before the bitmap is built, so if the file cannot be loaded the
            // new path is already kept while _Image still holds the previous image.
            set
            {
                _sourcePath = value;
                // Loads the file into a new Bitmap and passes it through the "Image" property
                // rather than writing _Image directly, so the property system sees the change.
                setPropertyValue("Image", new System.Drawing.Bitmap(_sourcePath));
            }
        }
        /// <summary>
        /// -1 means no order has been assigned yet; afterSetParent uses this value to tell a new
        /// object from a loaded or cloned one.
        /// </summary>
        protected int _order = -1;

        protected System.Drawing.Bitmap _Image;
        public override void initialize()
        {
            base.initialize();

            // Binds the hidden "Image" property to the _Image field named as the third argument;
            // cloneSelf later finds this property by type to copy the bitmap.
            CDrawingBitmapProperty _pDrawingBitmap = new CDrawingBitmapProperty("Image", this, "_Image");
            _pDrawingBitmap.IsVisible = false;
            addProperty(_pDrawingBitmap);

            CIntProperty order = new CIntProperty("Order", this, "_order");
            order.Category = "Order";
            order.DisplayName = "Order";
            order.IsVisible = false;
            addProperty(order);
        }
        public override object cloneSelf()
        {
            // The bitmap is copied with Image.Clone so the clone does not hold the same Bitmap
            // instance; a null image stays null.
            var clone = base.cloneSelf() as IDrawingBitmap;
            clone.getProperty<CDrawingBitmapProperty>().setValue(_Image == null ? null : _Image.Clone());
            clone.setName(getName());
            // The order is copied explicitly, which keeps it from being -1, so afterSetParent on
            // the clone does not renumber it.
            clone.Order = _order;

            return clone;
        }
        public override void afterSetParent()
        {
            base.afterSetParent();
            if (_order == -1 && _parent != null) // только при инициализации
            {
                // Takes the highest Order among the parent's ordered children, e.g. siblings
                // ordered 1, 2 and 4 give 4, so this object becomes 5.
                int maxorder = _parent.getChildsCast<IOrderedObject>().Max(x => x.Order);
                // When every sibling still has -1, numbering starts at 1.
                if (maxorder == -1) maxorder = 0;
                Order = maxorder + 1;
            }
        }
        public override bool isCreatable()
        {
            return true;
        }
        public override String getDefaultName()
        {
            return telrara.Buses.LocalizerBus.getL("Image");
        }
        /// <summary>
        /// Places the image under the rskReportExternImagesBase found from the given object.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<rskReportExternImagesBase>();
        }

        public int Order
        {
            get { return _order; }
            set
            {
                // Writes through the "Order" property first and then sets the field as well, so
                // both hold the same value.
                setPropertyValue("Order", value);
                _order = value;
            }
        }
        
        /// <summary>
        /// Read-only view of the current bitmap, or null when none has been loaded.
        /// </summary>
        public System.Drawing.Image SourceImage
        {
            get { return _Image; }
        }
    }
    
    #region Composite Scenario
    /// <summary>
    /// Base for variants that link several scenarios; the links live in _scenarios_linked as
    /// id/object pairs whose order matters to subclasses.
    /// </summary>
    public abstract class rskCompositeScenario : CObject
    {
        private CComboBoxMultiLinkProperty<List<KeyValuePair<String, Object>>> _combobox_property;
        public override void initialize()
        {
            base.initialize();
            _combobox_property = new CComboBoxMultiLinkProperty<List<KeyValuePair<String, Object>>>("Scenarios", this, "_scenarios_linked");
            _combobox_property.Category = "01_LinkToObjects";
            _combobox_property.DisplayName = "Scenarios";
            // Hands the current link list to the hidden combo-box property as its selected items.
            _combobox_property.SelectedItems = _scenarios_linked;
            _combobox_property.WidthEditField = 200;
            _combobox_property.IsVisible = false;
            addProperty(_combobox_property);
        }
        
        public override void afterLoad()
        {
            base.afterLoad();

            // Loops over a snapshot, because entries are removed and reinserted during the loop;
            // e.g. links [a, b, c] where b is not found in the model end as [a, c].
            foreach (KeyValuePair<String, Object> kvp in _scenarios_linked.ToList())
            {
                var scenario = _model.getObjectById(kvp.Key);
                var index = _scenarios_linked.FindIndex(x => x.Key == kvp.Key);

                // The entry is always removed and put back at the same index only when the model
                // has an object with that id, which keeps the order of the surviving links.
                _scenarios_linked.RemoveAt(index);

                if (scenario != null)
                    _scenarios_linked.Insert(index, new KeyValuePair<String, Object>(kvp.Key, scenario));
            }
        }

        /// <summary>
        /// Key is the scenario id and Value is the scenario object; AddScenarioLinked stores an
        /// empty key and a null value for a null scenario.
        /// </summary>
        protected List<KeyValuePair<String, Object>> _scenarios_linked = new List<KeyValuePair<String,Object>>();
        /// <summary>
        /// Builds a new list on each call; values that are not IScenario come out as null, so
        /// positions still line up with the link list and with the probability blocks.
        /// </summary>
        public IEnumerable<IScenario> GetScenarios()
        {
            List<IScenario> res = new List<IScenario>();
            foreach (var item in _scenarios_linked) res.Add(item.Value as IScenario);
            return res;
        }
    }
    /// <summary>
    /// A variant whose risk combines its linked scenarios, weighted by fire-door probabilities.
    /// </summary>
    public class rskFireDoorsCompositeScenario : rskCompositeScenario, IFireDoorsCompositeScenario
    {
        private string _FireDoor = String.Empty;
        public string FireDoor
        {
            get
            {
                return _FireDoor;
            }
            set
            {
                setPropertyValue(ref _FireDoor, value, "FireDoor");
            }
        }
        /// <summary>
        /// _Q starts as NaN and stays NaN until UpdateQ finds every linked scenario present.
        /// </summary>
        protected int _Order = -1;
        private double _Q = double.NaN;
        protected bool _IsAddToReport = true;
        /// <summary>
        /// A flat list holding FireDoorCount probabilities per linked scenario, one block after
        /// another in link order.
        /// </summary>
        private List<double> _Probabilities = new List<double>();
        public override void initialize()
        {
            base.initialize();

            CStringListProperty _FireDoorProperty = new CStringListProperty("FireDoor", this, "_FireDoor");
            _FireDoorProperty.DisplayName = "FireDoor";
            _FireDoorProperty.Category = "02_Identification";
            _FireDoorProperty.WidthEditField = 150;

            // The stored choice is the localized text itself, so FireDoorCount works only while
            // the stored text matches the current localization.
            List<String> ll = new List<string>();
            ll.Add(telrara.Buses.LocalizerBus.getL("No"));
            ll.Add(telrara.Buses.LocalizerBus.getL("1_Door"));
            ll.Add(telrara.Buses.LocalizerBus.getL("2_Door"));
            _FireDoor = telrara.Buses.LocalizerBus.getL("No");
            _FireDoorProperty.Items = ll;

            // A user change of the door choice replaces any edited probabilities with the defaults
            // for the new door count.
            _FireDoorProperty.setOnChangedByUser(onFireDoorChanged);

            addProperty(_FireDoorProperty);

            CIntProperty order = new CIntProperty("Order", this, "_Order");
            order.Category = "Order";
            order.DisplayName = "Order";
            order.IsVisible = false;
            addProperty(order);
            rsk.Objects.Properties.CIndividualRiskProperty _Q2 = new rsk.Objects.Properties.CIndividualRiskProperty("Q", this, "_Q");
            _Q2.DisplayName = "Rвар";
            _Q2.Category = "02_Identification";
            _Q2.ToolTip = "Итоговое значение индивидуального пожарного риска для варианта";
            // Q is computed by UpdateQ and is never typed in; its public setter also ignores
            // values.
            _Q2.IsReadOnly = true;
            _Q2.EditorType = "riskBaseClasses, rsk.Controls.RmPropertyEditor";
            addProperty(_Q2);

            CBoolProperty add_to_report = new CBoolProperty("IsAddToReport", this, "_IsAddToReport");
            add_to_report.Category = "00_Identification";
            add_to_report.DisplayName = "IsAddToReport";
            add_to_report.WidthEditField = 20;
            add_to_report.IsVisible = false;
            addProperty(add_to_report);

            CListProperty<double> temp3 = new CListProperty<double>("Probabilities", this, "_Probabilities");
            temp3.DisplayName = "Probabilities";
            temp3.Category = "00_Identification";
            temp3.IsReadOnly = true;
            temp3.IsVisible = false;
            addProperty(temp3);

            IsNameIndexEnabled = true;
        }

        private void onFireDoorChanged(object arg)
        {
            ResetProbabilities();
        }

        private void ResetProbabilities()
        {
            _Probabilities = GetProbabilitiesDefalut(FireDoorCount);
        }

        /// <summary>
        /// Builds 2^c blocks of c values, where value j of block i is 0.3 if bit j of i is clear
        /// and 0.7 if it is set; e.g. c = 2 gives 0.3,0.3, 0.7,0.3, 0.3,0.7, 0.7,0.7, and c = 0
        /// gives an empty list.
        /// </summary>
        private static List<double> GetProbabilitiesDefalut(int FireDoorCount)
        {
            byte c = (byte)FireDoorCount;
            List<double> res = new List<double>();
            if (c > 0)
            {
                int n = (int)telrara.Utils.IntExtensions.Power(2, c);
                for (int i = 0; i < n; i++)
                {
                    for (int j = 0; j < c; j++)
                    {
                        bool j_bit = ((i >> j) & 1) == 0; // 0 or 1 ?

                        res.Add(j_bit ?
                            0.3 // для варианта - 0.3 - больше 50% времени проводит в условиях, не заблокированных дымом
                            : 0.7);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// True only when the list has the default length and every value is within 1e-6 of the
        /// default; the loop stops at the first mismatch.
        /// </summary>
        public bool IsProbabilitiesDefalut
        {
            get
            {
                List<double> def_list = GetProbabilitiesDefalut(FireDoorCount);
                bool res = def_list.Count == _Probabilities.Count;
                if (res)
                    for (int i = 0; (res && i < _Probabilities.Count); i++)
                        res = Math.Abs(_Probabilities[i] - def_list[i]) < 1e-6;
                return res;
            }
        }

        public override bool isPropertySerializable(IProperty property)
        {
            // Q is derived, so it is not saved; after a load it is NaN until UpdateQ runs.
            if (property.Name == "Q")
                return false;
            return base.isPropertySerializable(property);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return telrara.Buses.LocalizerBus.getL("Variant");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<ICompositeScenarioManager>();
        }






        public void ClearScenariosLinked()
        {
            _scenarios_linked.Clear();
        }
        public void AddScenarioLinked(IScenario scenario)
        {
            // A null scenario still takes a slot, with an empty key, so later positions are kept.
            _scenarios_linked.Add(new KeyValuePair<String, Object>(scenario == null ? String.Empty : scenario.getId(), scenario));
        }
        public void SetScenario(int no, IScenario scenario)
        {
            // Indexes at or past the end are ignored and do not grow the list.
            if (_scenarios_linked.Count > no)
                _scenarios_linked[no] = new KeyValuePair<string, object>( scenario == null ? String.Empty : scenario.getId(), scenario );
        }
        /// <summary>
        /// Maps the stored choice to 0, 1 or 2 doors; any text other than the two door options
        /// counts as 0.
        /// </summary>
        public int FireDoorCount
        {
            get
            {
                int fd_count = 0;
                if (_FireDoor == telrara.Buses.LocalizerBus.getL("1_Door"))
                    fd_count = 1;
                else
                    if (_FireDoor == telrara.Buses.LocalizerBus.getL("2_Door"))
                        fd_count = 2;
                return fd_count;
            }
        }


        public IEnumerable<IScenario> Scenarios { get { return GetScenarios(); } }
        public int Order { get { return _Order; } set { setPropertyValue<int>(ref _Order, value, "Order"); } }
        public double Q { get { return _Q; } set { } }
        public bool IsAddToReport { get { return _IsAddToReport; } set { setPropertyValue<bool>(ref _IsAddToReport, value, "IsAddToReport"); } }

        public List<double> Probabilities
        {
            get { return _Probabilities; }
            set { setPropertyValue<List<double>>(ref _Probabilities, value, "Probabilities"); }
        }


        /// <summary>
        /// Q stays NaN unless there is at least one link and every linked scenario is non-null.
        /// Otherwise each scenario's CalcQ is multiplied by the product of its FireDoorCount
        /// probabilities, taken in order from the flat list. For example, with 2 doors and
        /// probabilities [0.3,0.3,0.7,0.3], two scenarios get weights 0.09 and 0.21. With no doors,
        /// every weight is 1 and Q is the plain sum. The list needs at least links × doors entries.
        /// </summary>
        public void UpdateQ()
        {
            double q = double.NaN;

            List<IScenario> all_not_null = new List<IScenario>();
            foreach (var item in Scenarios)
                if (item != null)
                    all_not_null.Add(item);

            int c = all_not_null.Count();
            if (c > 0 && c == Scenarios.Count())
            {
                double sum = 0;

                int index = 0;
                for (int i = 0; i < c; i++)
                {
                    var scenario = all_not_null[i];
                    double all_probabilities_of_var = 1;
                    byte fd_count = (byte)FireDoorCount;
                    for (byte j = 0; j < fd_count; j++)
                    {
                        // index runs on across scenarios, so scenario i reads entries
                        // i×FireDoorCount onward.
                        var probability = _Probabilities[index++];
                        all_probabilities_of_var *= probability;
                    }
                    sum += rsk.Helpers.CalcRiskUtils.CalcQ(scenario) * all_probabilities_of_var;
                }
                q = sum;
            }

            _Q = q;
        }

        /// <summary>
        /// Shows Q scaled by 10^6; e.g. Q = 3.2e-9 gives 0.0032, which is below 0.01 and keeps up
        /// to five decimals, while Q = 2.5e-6 gives "2.5".
        /// </summary>
        public String getIndividualRiskStringShortFormat()
        {
            if (double.IsNaN(this.Q)) return "---";
            if (this.Q / 0.000001 < 0.01)
                return (this.Q / 0.000001).ToString("0.#####");
            return (this.Q / 0.000001).ToString("0.##");
        }
        public String getIndividualRiskString()
        {
            if (double.IsNaN(this.Q)) return "---";
            return this.Q.ProbabilityDoubleToStringGeneral();
        }

        /// <summary>
        /// An index past the end first regenerates the defaults, discarding edited values, and
        /// anything still out of range, including a negative index, returns 0.
        /// </summary>
        public double GetProbability(int index)
        {
            if (index >= _Probabilities.Count)
                ResetProbabilities();
            if ((index >= 0) && (index < _Probabilities.Count))
                return this._Probabilities[index];
            return 0d;
        }
        /// <summary>
        /// Works like GetProbability: a reset for an index past the end, and a silent no-op when
        /// the index is still out of range.
        /// </summary>
        public void SetProbability(int index, double value)
        {
            if (index >= _Probabilities.Count)
                ResetProbabilities();
            if ((index >= 0) && (index < _Probabilities.Count))
                this._Probabilities[index] = value;
        }
    }
    #endregion

    #region Scenario Manager
    /// <summary>
    /// Container for composite variants; its Order is fixed at -1 and the setter ignores values.
    /// </summary>
    public class rskCompositeScenarioManager : CObject, ICompositeScenarioManager
    {
        private int _order = -1;
        public int Order { get { return _order; } set { } }
        public override void initialize()
        {
            base.initialize();
            // The name cannot be edited in the property editor.
            getProperty("Name").IsReadOnly = true;
        }

        public override string getDefaultName()
        {
            return telrara.Buses.LocalizerBus.getL("Variants");
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override telrara.Objects.IObject castToParent(telrara.Objects.IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<rsk.Objects.IScenarioManager>();
        }
    }
    #endregion
}
