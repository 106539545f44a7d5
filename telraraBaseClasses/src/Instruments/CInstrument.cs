using telrara.Buses;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace telrara.Instruments
{
    /// <summary>
    /// Класс реализует инструмент.
    /// </summary>
    public abstract class CInstrument : IInstrument
    {
        //toolTip
        protected string _toolTipText = string.Empty;
        protected string _hotKeyToolTip = string.Empty;

        /// <summary>
        /// Список имен компонентов, которые будут связаны с инструментом.
        /// </summary>
        private List<string> _componentNames;

        /// <summary>
        /// Модель сцены.
        /// </summary>
        protected IModel _model;

        /// <summary>
        /// Признак контроля за текущим объектом.
        /// </summary>
        protected bool _isCheckCursor;

        /// <summary>
        /// Получает/задает модель сцены.
        /// </summary>
        public IModel Model
        {
            get { return _model; }
            set { _model = value; }
        }

        /// <summary>
        /// Функция определяет, можно ли создать экземпляр класса.
        /// </summary>
        public abstract bool isCreatable();

        /// <summary>
        /// Функция вызывается при инициализации.
        /// </summary>
        public virtual void initialize()
        {
            // Overrides must call this base before addComponentName, which needs the list.
            ResetcomponentNames();
        }

        protected void ResetcomponentNames()
        {
            _componentNames = new List<string>();
        }

        /// <summary>
        /// Функция вызывается после инициализации, когда все интструменты созданы.
        /// В этой функции можно выполнить привязку кнопки к инструменту через компонент.
        /// Для работы привязки нужна переопределить функцию initialize(). 
        /// В функции можно обратиться к функции addComponentName(name)
        /// Там указать имя компонента.
        /// </summary>
        public virtual void linkWithControl(object control)
        {
        }

        /// <summary>
        /// Имена компонентов для связи.
        /// </summary>
        public string[] getComponentNames()
        {
            return _componentNames.ToArray();
        }

        /// <summary>
        /// Функция обрабатывает действия инструментов.
        /// </summary>
        public virtual void select()
        {
        }

        /// <summary>
        /// Добавляет имя компонента.
        /// </summary>
        protected void addComponentName(string name)
        {
            // Duplicate component names are ignored.
            if (_componentNames.Contains(name)) return;
            _componentNames.Add(name);
        }

        /// <summary>
        /// Задает текущий объект.
        /// </summary>
        protected void setCurrentObject(IObject currentObject)
        {
            // Without a model the call does nothing and getCurrentObject gives null.
            if (_model != null)
            {
                _model.Cursor.Object = currentObject;
            }
        }

        /// <summary>
        /// Получает текущий объект.
        /// </summary>
        protected IObject getCurrentObject()
        {
            if (_model == null) return null;
            return _model.Cursor.Object;
        }

        /// <summary>
        /// событие падает, если меняется текущий объект.
        /// </summary>
        public virtual void onCursorChanged()
        {
            // Only tools that enabled cursor checking react; the default castToParent returns
            // null, so such tools are disabled unless it is overridden.
            if (!_isCheckCursor) return;
            IObject current = getCurrentObject();
            if (castToParent(current) == null)
            {
                setEnabled(false);
            }
            else
            {
                setEnabled(true);
            }
        }

        /// <summary>
        /// Устанавливает доступность инструмента.
        /// </summary>
        public virtual void setEnabled(bool isEnabled)
        {
        }

        /// <summary>
        /// Включение/выключение контроля за текущим объектом.
        /// </summary>
        protected void setCheckCursor(bool isCheck)
        {
            _isCheckCursor = isCheck;
        }

        /// <summary>
        /// Приводит данный объект к объекту-родителю.
        /// Если вернул null, то работа с текущим объектом запрещена.
        /// </summary>
        protected virtual IObject castToParent(IObject obj)
        {
            return null;
        }

        /// <summary>
        /// Задает подсказку к инструменту.
        /// </summary>
        protected void setToolTip(string str)
        {
            _toolTipText = str;
        }

        /// <summary>
        /// Задает подсказку о быстрой клавише.
        /// </summary>
        protected void setHotKeyToolTip(string str)
        {
            _hotKeyToolTip = str;
        }

    }
}
