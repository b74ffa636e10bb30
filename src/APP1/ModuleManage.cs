/*
 * Keeps one module panel on screen at a time and passes incoming data to it. showView swaps the
 * panel by position, carries the old panel's X location over to the new one, and hands it the
 * shared serial port, baud rate box and RTS checkbox. notification forwards received text to the
 * current panel.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace APP1
{
    class ModuleManage
    {
        private ChildView mChildView;
        private Frame context;
        private SerialPort serialPort;
        private ComboBox baudRateBox;
        private CheckBox isCheckRts;
        /// <summary>
        /// Stores the position of the panel now shown. It is -1 until the first showView, so any
        /// first position builds a panel.
        /// </summary>
        private int index = -1;
        public ModuleManage(Frame context, SerialPort serialPort, ComboBox baudRateBox, CheckBox isCheckRts)
        {
            this.context = context;
            this.serialPort = serialPort;
            this.baudRateBox = baudRateBox;
            this.isCheckRts = isCheckRts;
        }
        /// <summary>
        /// 通知当前模块内容
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public Boolean notification(String data)
        {
            // With no panel yet, the data is reported as not handled.
            if (mChildView == null)
            {
                return false;
            }
            return mChildView.notificationData(data);
        }
        /// <summary>
        /// 通过标记指定当前模块内容
        /// </summary>
        /// <param name="position"></param>
        public void showView(int position)
        {
            // Default X for the first panel; later panels reuse the previous panel's location.
            int showOrderLocation = 673;
            // Reselecting the current position keeps the existing panel and its state.
            if (index == position)
            {
                return;
            }
            if (mChildView != null)
            {
                showOrderLocation = mChildView.getLocationX();
                // The old panel is removed from the form before its replacement is built.
                mChildView.remove(context);
            }

            // Positions 0 to 9 map to the panel classes below; for example, 8 builds Module42.
            switch (position)
            {
                case 0:
                    mChildView = new Module04(context, showOrderLocation);
                    break;
                case 1:
                    mChildView = new Module09(context, showOrderLocation);
                    break;
                case 2:
                    mChildView = new Module25(context, showOrderLocation);
                    break;
                case 3:
                    mChildView = new Module02(context, showOrderLocation);
                    break;
                case 4:
                    mChildView = new Module05(context, showOrderLocation);
                    break;
                case 5:
                    mChildView = new Module06(context, showOrderLocation);
                    break;
                case 6:
                    mChildView = new Module07(context, showOrderLocation);
                    break;
                case 7:
                    mChildView = new Module08(context, showOrderLocation);
                    break;
                case 8:
                    mChildView = new Module42(context, showOrderLocation);
                    break;
                case 9:
                    mChildView = new Module12(context, showOrderLocation);
                    break;
            }
            // Only position 4 (Module05) keeps RTS; switching to any other panel unticks the
            // checkbox and turns RTS off on the port.
            if (position != 4)
            {
                isCheckRts.Checked = false;
                serialPort.RtsEnable = false;
            }
            if (mChildView != null)
            {
                // The shared port, baud rate box and RTS checkbox are passed to each new panel.
                mChildView.setParameter(serialPort, baudRateBox, isCheckRts); 
            }
            index = position;
        }

    }
}
