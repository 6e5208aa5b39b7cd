/*
 * Handles the alarm details and alarm history screens of the presenter, and declares the enums it
 * uses for screen states, keypad and date and time formats, system images and priorities. Each
 * handler reads the raw data for its screen and parses an AlarmDataHeader followed directly by one
 * record. It then checks that the header type matches the requested screen, converts the record's
 * date-time bytes, and draws the record and the conditional screen elements. The V2 handlers call
 * the V2 drawing methods, and the older history handler paints a centered backdrop first.
 */
using System;

using Communication;
using Evteria.ComDriver;
using Evteria.RemoteOperator.Entities;
using Evteria.RemoteOperator;
using System.Diagnostics.Contracts;
using Evteria.RemoteOperator.DT;
using Xamarin.Forms;
using Evteria.RemoteOperator;

namespace Evteria.RemoteOperator.Presenters {
	public partial class GraphicColorVisionPresenter : Presenter {

		/// <summary>
		/// Static, so every presenter instance shares this one lock object.
		/// </summary>
		internal static object zipFileExtractLock = new object();

		/// <summary>
		/// Reads the alarm details screen and draws it. As in the history handlers, an empty reply
		/// draws nothing.
		/// </summary>
		private void handleAlarmDetailsDisplayV2() {
			byte[] data = new byte[0];
			readAlarmsDisplayData(en_ScreenStatus.AlarmDetails, ref data);
			if (data.Length == 0) {
				return;
			}

			int dataOffset = 0;

			byte[] dataBytes = new byte[Utils.AlarmDataHeader.GetSize()];
			Array.Copy(data, dataOffset, dataBytes, 0, dataBytes.Length);
			Utils.AlarmDataHeader header = new Utils.AlarmDataHeader(dataBytes);
			dataOffset += dataBytes.Length;

			// A reply whose header type is not AlarmDetails (13) is dropped without drawing.
			if (header.byType != (int)en_ScreenStatus.AlarmDetails) {
				return;
			}

			// The details record starts right after the header, and its length comes from
			// Utils.AlarmDetails.GetSize.
			dataBytes = new byte[Utils.AlarmDetails.GetSize()];
			Array.Copy(data, dataOffset, dataBytes, 0, dataBytes.Length);
			Utils.AlarmDetails alarmDetails = new Utils.AlarmDetails(dataBytes);
			alarmDetails.byDateTime = convertHexTimeBytesToDec(alarmDetails.byDateTime);

			drawAlarmDetailsDisplayElementV2(alarmDetails);
			drawConditionalAlarmScreenElementsV2(header.byScreenData, en_ScreenStatus.AlarmDetails);
		}

		private void handleAlarmsHistoryDisplay() {
			// The backdrop is 320 by 240, centered with a 4-pixel downward shift and filled with
			// color index 104; on a 480 by 272 display it sits at left 80, top 20. It is drawn
			// before the read, so it stays on screen even when no data comes back.
			FlatRectangleEntity flatRectangle = new FlatRectangleEntity {
				Left = (RemotePLC.DisplayWidth - 320) / 2, 
				Top = (RemotePLC.DisplayHeight - 240) / 2 + 4, 
				Width = 320, 
				Height = 240, 
				FlatColorIndex = 104
			};
			Drawer.Draw(flatRectangle);

			byte[] data = new byte[0];
			readAlarmsDisplayData(en_ScreenStatus.AlarmsHistory, ref data);
			if (data.Length == 0) {
				return;
			}

			int dataOffset = 0;

			byte[] dataBytes = new byte[Utils.AlarmDataHeader.GetSize()];
			Array.Copy(data, dataOffset, dataBytes, 0, dataBytes.Length);
			Utils.AlarmDataHeader header = new Utils.AlarmDataHeader(dataBytes);
			dataOffset += dataBytes.Length;

			if (header.byType != (int)en_ScreenStatus.AlarmsHistory) {
				return;
			}

			dataBytes = new byte[Utils.AlarmHistoryRecord.GetSize()];
			Array.Copy(data, dataOffset, dataBytes, 0, dataBytes.Length);
			Utils.AlarmHistoryRecord alarmHistory = new Utils.AlarmHistoryRecord(dataBytes);
			dataOffset += dataBytes.Length;

			// All four time stamps are converted in place before drawing, so the drawing methods
			// receive only converted bytes.
			alarmHistory.byDateTimeACK = convertHexTimeBytesToDec(alarmHistory.byDateTimeACK);
			alarmHistory.byDateTimeOFF = convertHexTimeBytesToDec(alarmHistory.byDateTimeOFF);
			alarmHistory.byDateTimeON = convertHexTimeBytesToDec(alarmHistory.byDateTimeON);
			alarmHistory.byDateTimeRST = convertHexTimeBytesToDec(alarmHistory.byDateTimeRST);

			drawAlarmHistoryDisplay(alarmHistory);
			drawConditionalAlarmScreenElements(header.byScreenData, en_ScreenStatus.AlarmsHistory);
		}

		private void handleAlarmsHistoryDisplayV2() {
			byte[] data = new byte[0];
			readAlarmsDisplayData(en_ScreenStatus.AlarmsHistory, ref data);
			if (data.Length == 0) {
				return;
			}

			int dataOffset = 0;

			byte[] dataBytes = new byte[Utils.AlarmDataHeader.GetSize()];
			Array.Copy(data, dataOffset, dataBytes, 0, dataBytes.Length);
			Utils.AlarmDataHeader header = new Utils.AlarmDataHeader(dataBytes);
			dataOffset += dataBytes.Length;

			if (header.byType != (int)en_ScreenStatus.AlarmsHistory) {
				return;
			}

			dataBytes = new byte[Utils.AlarmHistoryRecord.GetSize()];
			Array.Copy(data, dataOffset, dataBytes, 0, dataBytes.Length);
			Utils.AlarmHistoryRecord alarmHistory = new Utils.AlarmHistoryRecord(dataBytes);
			dataOffset += dataBytes.Length;

			alarmHistory.byDateTimeACK = convertHexTimeBytesToDec(alarmHistory.byDateTimeACK);
			alarmHistory.byDateTimeOFF = convertHexTimeBytesToDec(alarmHistory.byDateTimeOFF);
			alarmHistory.byDateTimeON = convertHexTimeBytesToDec(alarmHistory.byDateTimeON);
			alarmHistory.byDateTimeRST = convertHexTimeBytesToDec(alarmHistory.byDateTimeRST);

			drawAlarmHistoryDisplayV2(alarmHistory);
			drawConditionalAlarmScreenElementsV2(header.byScreenData, en_ScreenStatus.AlarmsHistory);
		}

		/// <summary>
		/// Values count up from 0 and are compared as ints with the header's byType, so
		/// AlarmDetails is 13 and AlarmsHistory is 14; inserting or reordering members changes
		/// which replies the handlers accept.
		/// </summary>
		private enum en_ScreenStatus {
			Unknown = 0,
			Info,
			DosScreen,
			VirtualKeypad,
			AccessToFlash,
			Calibration,
			HMIDisplay,
			DayOfWeek,
			DayOfMonth,
			Month,
			VirtualAlphanumericKeypad,
			AlarmGroupList,
			AlarmsList,
			AlarmDetails,
			AlarmsHistory,
			SdBrowserMain,
		}

		private enum en_VirtualKeypadFormat {
			Decimal = 0,
			Hex,
			Password
		}

		/// <summary>
		/// Numbering starts at 4, so MM_DD is 5, DD_MM_YY is 6 and MM_DD_YY is 7.
		/// </summary>
		private enum en_DateFormat {
			DD_MM = 4,
			MM_DD,
			DD_MM_YY,
			MM_DD_YY,
		}

		private enum en_TimeFormat {
			HH_MM = 0,
			HH_MM_SS,
			DDD,
			DDDDDDDDD,
			HH_MM_AM_PM,
			HH_MM_SS_AM_PM,
		}


		/// <summary>
		/// Every value is set explicitly and the numbers are not contiguous, so the members can be
		/// reordered without changing any value.
		/// </summary>
		public enum SystemImages {
			SimpleNumericDel = 23,
			SimpleNumericBack = 26,
			ComplexNumeric = 25,
			ComplexNumericHex = 24,

			AlarmsDetailsBlue = 15,
			AlarmsDetailsRed = 16,
			AlarmRefreshButtonOld = 17,
			AlarmPauseButton = 20,
			AlarmAckButtonBigNoV = 27,
			AlarmAckButtonBigWithV = 28,
			AlarmAckButtonSmallWithV = 30,
			AlarmDetailsBackground = 31,
			AlarmHistoryBackground = 32,
			AlarmInGroupBackground = 33,

			AlarmDownButton = 34,
			AlarmEscButton = 35,
			AlarmEmptyButton = 36,
			AlarmRefreshButtonNew = 37,
			AlarmActiveBig = 38,
			AlarmUpButton = 39,
			AlarmActiveSmall = 40,
			AlarmInactiveSmall = 41,
			AlarmInactiveBig = 42,

			AlarmResetButton = 45,
			AlarmDetailsButton = 46,
			AlarmYellowBar = 47,
		}

		private enum en_Priority {
			Low = 0,
			Medium,
			High,
			Emergency
		}
	}
}
