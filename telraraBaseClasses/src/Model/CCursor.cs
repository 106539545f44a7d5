/*
 * Holds the scene's current object and announces changes to it. Setting Object stores the value
 * and sends CURSOR_CHANGED with the new object, but only when the reference actually differs and
 * messages are enabled. Changes made while messages are disabled are stored silently and are not
 * replayed when messages are enabled again.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Objects;

namespace telrara.Model
{
    public class CCursor : ICursor
    {
        /// <summary>
        /// Текущий объект.
        /// </summary>
        private IObject _currentObject;

        /// <summary>
        /// Включение/выключение сообщений изменения курсора.
        /// </summary>
        public void enableCursorChangeMessages(bool isEnable)
        {
            _isChangeMessageEnabled = isEnable;
        }

        private bool _isChangeMessageEnabled = true;
        
        /// <summary>
        /// Задает текущий объект.
        /// </summary>
        private void setCurrentObject(IObject obj)
        {
            // This is a reference comparison, so assigning the same object again sends nothing.
            bool isChanged = (obj != _currentObject);
            _currentObject = obj;

            if (isChanged && _isChangeMessageEnabled)
            {
                MessageBus.sendMessage((int)MessageCode.CURSOR_CHANGED, obj);
            }
        }

        /// <summary>
        /// Получает/задает текущий объект.
        /// </summary>
        public IObject Object
        {
            get { return _currentObject; }
            set { setCurrentObject(value); }
        }
    }
}
