/*
 * Groups report images. It holds a linked object and an order number, gives itself the next free
 * number when first attached to a parent, and turns names of the form "QUANTITY_PBx_value" into
 * localized captions. Every name set through doSetName passes through ConverName. Cloning copies
 * the link, the name and the order, and replaceClonePrototypeLinks then relinks the copy to the
 * clone of its linked object in the scenario.
 */
using System;
using System.Linq;
using telrara.Objects;
using telrara.Buses;

namespace rsk.Objects
{
    /// <summary>
    /// <para>Класс Иллюстрации для хранения в отчете</para>
    /// </summary>
    public class rskReportSurfaceImageGroup : CObject, IReportSurfaceImageGroup
    {
        #region Поля
        /// <summary>
        /// Связанный объект
        /// </summary>
        protected IObject _linkedObject = null;
        /// <summary>
        /// -1 means "not yet numbered"; afterSetParent replaces it with the next free number.
        /// </summary>
        protected int _order = -1;
        #endregion
        #region Инициализация
        /// <summary>
        /// Выполнить действия при инициализации
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            // Связанный объект
            CLinkProperty propertyLinkedObject = new CLinkProperty("LinkedObject", this, "_linkedObject");
            propertyLinkedObject.Category = "02_LinkedObject";
            propertyLinkedObject.DisplayName = "LinkedObject";
            // Deleting the linked object also deletes the group.
            propertyLinkedObject.isRemoveOwnerWithLinkedObject = true;
            propertyLinkedObject.IsVisible = false;
            addProperty(propertyLinkedObject);

            CIntProperty propertyOrder = new CIntProperty("Order", this, "_order");
            propertyOrder.Category = "Order";
            propertyOrder.DisplayName = "Order";
            propertyOrder.IsVisible = false;
            addProperty(propertyOrder);
        }
        /// <summary>
        /// Нужно ли сохранять свойство property при сериализации
        /// </summary>
        /// <param name="property">свойство, для которого принимается решение</param>
        /// <returns></returns>
        public override bool isPropertySerializable(IProperty property)
        {
            // IsVisible is always saved, whatever the base class decides.
            if (property.Name == "IsVisible")
                return true;

            return base.isPropertySerializable(property);
        }

        public override void afterSetParent()
        {
            base.afterSetParent();
            // Only an unnumbered group that has a parent is given a number. A loaded or cloned
            // group keeps its stored order.
            if(getPropertyValue<int>("Order") == -1 && _parent!=null)
            {
                // Max over an empty sequence throws InvalidOperationException, so this depends on
                // the parent returning at least one IOrderedObject child.
                int maxorder = _parent.getChildsCast<IOrderedObject>().Max(x => x.Order);
                // When every sibling is still -1, numbering starts at 1. With sibling orders 2 and
                // 5, this group gets 6.
                if (maxorder == -1)
                    maxorder = 0;
                Order = maxorder+1;
            }
        }
        #endregion   // Инициализация
        #region IObject
        /// <summary>
        /// Является ли объект создаваемым
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }
        /// <summary>
        /// Получить имя объекта по умолчанию
        /// </summary>
        public override string getDefaultName()
        {
            return LocalizerBus.getL("Images");
        }
        /// <summary>
        /// Привести объект к типу родителя. Возвращает объект, если это не возможно
        /// </summary>
        /// <param name="obj">Объект для приведения</param>
        /// <returns>Интерфейс родительского типа объекта, полученного в результате приведения</returns>
        public override telrara.Objects.IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            return obj.getObject<IReportImageManager>();
        }
        /// <summary>
        /// Создать копию объекта
        /// </summary>
        public override object cloneSelf()
        {
            // Notifications are off during the copy. The order is copied as is, so the clone skips
            // renumbering in afterSetParent.
            IReportSurfaceImageGroup obj = base.cloneSelf() as IReportSurfaceImageGroup;
            obj.IsChangeNotificationEnabled = false;
            obj.LinkedObject = _linkedObject;
            obj.setName(_name);
            obj.Order = _order;
            obj.IsChangeNotificationEnabled = true;
            return obj;
        }
        /// <summary>
        /// Заменить ссылки на клонированные объекты после процесса клонирования. 
        /// Вызывается после клонирования всех объектов
        /// </summary>
        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();

            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario != null)
            {
                // Runs after all cloning: it replaces the original linked object with the scenario
                // child cloned from it.
                _linkedObject = scenario.getChildCast<IObject>(obj => obj.ClonePrototypeObject == _linkedObject);
            }
        }
        /// <summary>
        /// Every name goes through ConverName, so a converted caption, not the raw name, is what
        /// gets stored.
        /// </summary>
        protected override void doSetName(string name)
        {
            setPropertyValue("Name", ConverName(name));
        }
        /// <summary>
        /// Example: "TEMPERATURE_PBZ_1.75" becomes the localized "Temperature" + " " + the
        /// localized "OnHeight" + " Z=1.75". Names without three underscore-separated parts, with
        /// an unknown quantity, or with no "PB" in the middle part are returned unchanged.
        /// </summary>
        public string ConverName(string name)
        {
            string newName = name;
            string conv = "X=";

            string[] arr = name.Split('_');
            if (arr.Length == 3)
            {
                try
                {
                    string pname = ConvertFDSName(arr[0]);
                    // A differing result is the only sign that the quantity is one of the known
                    // names.
                    if(pname != arr[0])
                    if (arr[1].Contains("PB"))
                    {
                        // The third character of the axis token gives the axis letter: "PBY" gives
                        // "Y=". A token shorter than three characters throws here, and the empty
                        // catch returns the name unchanged.
                        conv = arr[1][2] + "=";

                        // X and Y cuts share one caption key; Z gets its own. Any other "PB" token
                        // is passed to the localizer as it stands.
                        if (arr[1] == "PBX" || arr[1] == "PBY")
                            arr[1] = "InVerticalCutting";
                        else if (arr[1] == "PBZ")
                            arr[1] = "OnHeight";

                        newName = LocalizerBus.getL(pname) + " " + LocalizerBus.getL(arr[1]) + " " + conv + arr[2];
                    }
                        
                }
                catch
                {

                }
            }
            return newName;
        }
        /// <summary>
        /// Maps the listed upper-case quantity names to localization keys. Any other input comes
        /// back unchanged, which makes ConverName keep the original name.
        /// </summary>
        private string ConvertFDSName(string name)
        {
            string newName = name;
            switch (name)
            {
                case "TEMPERATURE":
                    newName = "Temperature";
                    break;
                case "VISIBILITY":
                    newName = "Visibility";
                    break;
                case "OXYGEN":
                    newName = "O2Concentration";
                    break;
                case "CARBON DIOXIDE":
                    newName = "CO2Concentration";
                    break;
                case "CARBON MONOXIDE":
                    newName = "COConcentration";
                    break;
                case "HYDROGEN CHLORIDE":
                    newName = "HCLConcentration";
                    break;
                case "VELOCITY":
                    newName = "Velocity";
                    break;
            }
            return newName;
        }
        #endregion   // IObject
        #region IReportSurfaceImageGroup
        /// <summary>
        /// Связанный с картинкой объект
        /// </summary>
        public IObject LinkedObject
        {
            get
            {
                return _linkedObject;
            }
            set
            {
                setPropertyValue("LinkedObject", value);
                _linkedObject = value;
            }
        }

        #region ReportImageGroup
        /// <summary>
        /// Порядковый номер группы
        /// </summary>
        public int Order
        {
            get { return _order; }
            // The store goes through the typed setPropertyValue overload, which takes the backing
            // field by ref.
            set { setPropertyValue<int>(ref _order, value, "Order"); }
        }
        #endregion
        #endregion
    }
}
