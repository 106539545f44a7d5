/*
 * Describes how one people group is distributed in a room: it holds the injury probability qnm,
 * the resulting risk Rm, and hours-per-day and days-per-year settings whose product is stored as
 * hours per year. Defaults come from ConfigBus, with the second argument used when the parameter
 * is absent. qnm and Rm are each registered twice under two names bound to the same field, and the
 * hidden Qim and Rim copies are left out of serialization. Changing qnm through the visible
 * property pushes the time settings and qnm to the matching room distribution of the same group.
 */
using telrara.Buses;
using telrara.Objects;
using rsk.Objects.Properties;
using telrara.Utils;

namespace rsk.Objects
{
    /// <summary>
    /// Распределение группы людей в помещении
    /// </summary>
    public class rskPeopleDistribution : CObject, IPeopleDistribution
    {
        #region Constants
        #endregion Constants
        #region Members
        /// <summary>
        /// Read from configuration when the object is constructed; 0.226 is used when the parameter
        /// is missing.
        /// </summary>
        private double _qnm = ConfigBus.getParameter<double>("IBProbability", 0.226);
        /// <summary>
        /// риск получения открытой травмы
        /// </summary>
        private double _Rm = double.NaN;

        /// <summary>
        /// группа людей
        /// </summary>
        private IObject _peopleGroup;
        /// <summary>
        /// к-во часов в день
        /// </summary>
        private double _hoursInDay = ConfigBus.getParameter<double>("IBHoursInDay", 8);
        /// <summary>
        /// к-во дней в году
        /// </summary>
        private double _daysInYear = ConfigBus.getParameter<double>("IBDaysInYear", 247);
        /// <summary>
        /// к-во часов в году
        /// </summary>
        private double _hoursInYear;
        #endregion Members
        #region Constructors

        #endregion Constructors
        #region Methods
        #region IObject
        /// <summary>
        /// Инциализация
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            //
            // Линк группа людей
            //
            CLinkProperty OPeopleGroup = new CLinkProperty("PeopleGroup", this, "_peopleGroup");
            // The people group link is hidden from the property list.
            OPeopleGroup.isRemoveOwnerWithLinkedObject = true;
            OPeopleGroup.Category = "PeopleGroup";
            OPeopleGroup.DisplayName = "PeopleGroup";
            OPeopleGroup.IsVisible = false;
            addProperty(OPeopleGroup);
            //
            // Вероятность получения травмы
            //
            CDoubleProperty dqnm = new CDoubleProperty("Qim", this, "_qnm");
            dqnm.Category = "02_FirePossibility";
            dqnm.DisplayName = "qnm";
            dqnm.EditorType = "rskViews, rsk.Views.Controls.PropertyEditor.PIndustryValuePropertyEditor";
            dqnm.Format = "{0:0.###}";
            dqnm.WidthEditField = 50;
            dqnm.IsVisible = false;
            dqnm.ToolTip = LocalizerBus.getL("qnmToolTip");
            addProperty(dqnm);

            // The visible qnm property carries on_qnmChange, which forwards the new value to the
            // room distribution.
            dqnm = new CDoubleProperty("qnm", this, "_qnm");
            dqnm.Category = "02_FirePossibility";
            dqnm.DisplayName = "qnm";
            dqnm.EditorType = "rskViews, rsk.Views.Controls.PropertyEditor.PIndustryValuePropertyEditor";
            dqnm.Format = "{0:0.###}";
            dqnm.WidthEditField = 50;
            dqnm.setOnChange(on_qnmChange);
            dqnm.ToolTip = LocalizerBus.getL("qnmToolTip");
            addProperty(dqnm);
            //
            // Риск получения открытой травмы для группы
            //            
            rsk.Objects.Properties.CIndividualRiskProperty dRim = new rsk.Objects.Properties.CIndividualRiskProperty("Rim", this, "_Rm");
            dRim.Category = "03_FireRisk";
            dRim.DisplayName = "Rim";
            dRim.IsReadOnly = true;
            dRim.ToolTip = LocalizerBus.getL("RimToolTip");
            dRim.IsVisible = false;
            addProperty(dRim);
            //
            // Риск получения открытой травмы для сотрудника
            //            
            dRim = new rsk.Objects.Properties.CIndividualRiskProperty("Rm", this, "_Rm");
            dRim.Category = "03_FireRisk";
            dRim.DisplayName = "Rm";
            dRim.IsReadOnly = true;
            dRim.ToolTip = LocalizerBus.getL("RmToolTip");
            addProperty(dRim);
            //
            // Системные настройки
            //            
            dqnm = new CDoubleProperty("HoursInDay", this, "_hoursInDay");
            dqnm.Category = "04_System";
            dqnm.DisplayName = "HiD";
            dqnm.IsVisible = false;
            addProperty(dqnm);
            //
            // дней в году
            //
            dqnm = new CDoubleProperty("DaysInYear", this, "_daysInYear");
            dqnm.Category = "04_System";
            dqnm.DisplayName = "DiY";
            dqnm.IsVisible = false;
            addProperty(dqnm);
            //
            // часов в году
            //
            dqnm = new CDoubleProperty("HoursInYear", this, "_hoursInYear");
            dqnm.Category = "04_System";
            dqnm.DisplayName = "HiY";
            dqnm.IsVisible = false;
            addProperty(dqnm);

            // The base Name property is made read-only when it exists as a CStringProperty.
            CStringProperty nameProperty = getProperty("Name") as CStringProperty;
            if (nameProperty != null) nameProperty.IsReadOnly = true;
            /////////////////////////////////////////////////////////////////
            _hoursInYear = this._hoursInDay * this._daysInYear;
            //
            // не удаляем как подчиненный объект.
            //
            setCanBeDeletedByUser(false);
        }
      
        /// <summary>
        /// HoursInYear is derived, so it is recomputed after loading from the loaded hours and
        /// days; with the defaults 8 × 247 = 1976.
        /// </summary>
        public override void afterLoad()
        {            
            base.afterLoad();
            _hoursInYear = this._hoursInDay * this._daysInYear;            
        }
        /// <summary>
        /// The duplicate Qim and Rim properties are not saved, so the values are stored only under
        /// qnm and Rm.
        /// </summary>
        public override bool isPropertySerializable(IProperty property)
        {
            if (property.Name == "Qim") return false;
            if (property.Name == "Rim") return false;
            return base.isPropertySerializable(property);
        }
        /// <summary>
        /// Runs only when the object belongs to a model and sits under a room; otherwise it returns
        /// without effect.
        /// </summary>
        private void on_qnmChange(object args)
        {
            if (_model == null) return;
            //--
            IRoom room = getObjectCast<IRoom>();
            if (room == null) return;
            //--
            IRoomPeopleDistribution rcRoomPeopleDistribution = _model.getObjectPredicate(
                obj => { return (obj is IRoomPeopleDistribution) && (obj.getParent() == this._peopleGroup) && (((IRoomPeopleDistribution)obj).LinkedRoom == room); }) as IRoomPeopleDistribution;
            // The first object that is an IRoomPeopleDistribution whose parent is this people
            // group and whose LinkedRoom is this room is chosen; if none exists nothing is
            // updated.
            if (rcRoomPeopleDistribution != null)
            {
                rcRoomPeopleDistribution.setPropertyValue("HoursInDay", this._hoursInDay);
                rcRoomPeopleDistribution.setPropertyValue("DaysInYear", this._daysInYear);
                // The stored _hoursInYear is passed on as it is, without recomputing it from hours
                // and days here.
                rcRoomPeopleDistribution.setPropertyValue("HoursInYear", this._hoursInYear);
                rcRoomPeopleDistribution.qnm = this._qnm;
            }
        }
        /// <summary>
        /// Инициирует возможность создания данного объекта
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }
        /// <summary>
        /// в будущем можно будет менять
        /// </summary>
        /// <returns></returns>
        public override string getDefaultName()
        {
            return LocalizerBus.getL("PeopleDistribution");
        }
        /// <summary>
        /// Получить объект - владельца
        /// </summary>
        /// <param name="obj">объект</param>
        /// <returns></returns>
        public override IObject castToParent(IObject obj)
        {
            // The owner is the IRoom reached from the given object; a null object yields null.
            if (obj == null) return null;
            return obj.getObject<IRoom>();
        }
        #endregion IObject

        public string get_qnmString()
        {
            // Formats with at most three decimals and drops trailing zeros, for example 0.226
            // gives "0.226" and 0.5 gives "0.5".
            return _qnm.ToString("0.###");
        }
        public string getRimString()
        {
            // NaN means the risk has not been computed yet and is shown as "---".
            if (double.IsNaN(_Rm)) return "---";
            return _Rm.ProbabilityDoubleToStringGeneral();
        }
        #region IPeopleDistribution
        public IPeopleGroup PeopleGroup
        {
            get { return _peopleGroup as IPeopleGroup; }
            // The property is written first and the field is then assigned directly; qnm and Rm
            // use the same order.
            set { setPropertyValue("PeopleGroup", value); _peopleGroup = value; }
        }
        /// <summary>
        /// Вероятность получения травмы
        /// </summary>
        public double qnm
        {
            get { return _qnm; }
            set { setPropertyValue("qnm", value); _qnm = value; }
        }
        /// <summary>
        /// риск получения открытой травмы для сотрудника
        /// </summary>
        public double Rm
        {
            get { return _Rm; }
            set { setPropertyValue("Rm", value); _Rm = value; }
        }
        public int Order
        {
            // The order is taken from the linked group, and -1 is returned when no group is
            // linked; the setter ignores any value.
            get { return _peopleGroup != null ? ((IOrderedObject)_peopleGroup ).Order : -1; }
            set { }
        }

        #endregion IPeopleDistribution
        #endregion Methods
    }
}
