/*
 * Draws the alarm screens of the remote operator view from byte data read out of the PLC: a V2
 * history page for one alarm record, the group list and the alarm list in a first and a V2 layout,
 * and an alarm details panel. Each list or details handler draws its fixed parts first, fills a
 * buffer with readAlarmsDisplayData, parses an AlarmDataHeader from its start, and stops when no
 * data came back or the header's type is not the screen being drawn; otherwise it parses its
 * fixed-size records at a running offset and ends with the conditional elements for the header's
 * screen data. The history page instead receives an already parsed record and lays out labels read
 * from PLC string storage next to its ON, OFF, ACK and RST stamps. Those stamps are 8-byte arrays
 * whose bytes 0 to 2 hold seconds, minutes and hours and bytes 4 to 6 day, month and year, and
 * calcTimeDiff subtracts two of them field by field to get the durations shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evteria.ComDriver;
using Evteria.RemoteOperator.Entities;
using Xamarin.Forms;
using Plc = Evteria.ComDriver;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Presenters
{
    public partial class GraphicColorVisionPresenter : Presenter
    {
        // METHODS

        /*####################################*/
        /*####### Historic Display V2 ########*/
        /*####################################*/

        private void drawAlarmHistoryDisplayV2(Utils.AlarmHistoryRecord dataToDisplay)
        {
            int nFontIndex;
            string strDisplayString;
            // Each 8-byte stamp is split into two 4-byte pieces: arrTempBytes takes bytes 0 to 3
            // for the time converter, and arrTempBytesDate takes bytes 4 to 7, whose first three
            // are day, month and year for the date converter. Both buffers are reused for every
            // stamp and every duration below.
            Byte[] arrTempBytes = new Byte[ 4 ];
            Byte[] arrTempBytesDate = new Byte[ 4 ];
            Evteria.RemoteOperator.Entities.SimpleTextEntity renderingEntity;
            int iPriorityStrID = 0;
            // Holds what calcTimeDiff returns: bytes 0 to 2 are the second, minute and hour
            // differences and bytes 4 to 6 the day, month and year differences, while byte 3 is
            // never set and stays zero.
            Byte[] byTimeDiff = new Byte[8];

            // Draw Background Images
            m_ImageDrawer.DrawImageByIndex( (int)SystemImages.AlarmHistoryBackground, 0, 0, this.RemotePLC.DisplayWidth, this.RemotePLC.DisplayHeight );
            m_ImageDrawer.DrawImageByIndex( (int)SystemImages.AlarmYellowBar, 230, 0, 0, 0 );
            m_ImageDrawer.DrawSystemImage( 682644458, 230, 0 );
            m_ImageDrawer.DrawImageByIndex( (int)SystemImages.AlarmEscButton, 680, 5, 0, 0 );

            // Display priority
            switch( (en_Priority)dataToDisplay.byPriority )
            {
                // The record's priority byte picks one of four string IDs from the alarm display
                // settings; any other value reaches the default and leaves -1, which the check
                // further down uses to skip the priority text altogether.
                case en_Priority.Low:
                    iPriorityStrID = this.m_AlarmsDluStruct.tADS.iPriorityLowStrID;
                    break;

                case en_Priority.Medium:
                    iPriorityStrID = this.m_AlarmsDluStruct.tADS.iPriorityMedStrID;
                    break;

                case en_Priority.High:
                    iPriorityStrID = this.m_AlarmsDluStruct.tADS.iPriorityHiStrID;
                    break;

                case en_Priority.Emergency:
                    iPriorityStrID = this.m_AlarmsDluStruct.tADS.iPriorityCriStrID;
                    break;

                default:
                    iPriorityStrID = -1;
                    break;
            }
            // Rows are placed for the taller display and moved up when DisplayHeight is exactly
            // 480; the same pattern comes before every row below, and each row moves by 60 pixels
            // except this one, which moves by 65.
            int dispY = 165;
            if( this.RemotePLC.DisplayHeight == 480 )
            {
                dispY = 100;
            }

            if( iPriorityStrID != -1 )
            {
                strDisplayString = "";
                nFontIndex = 0;
                // ReadStorageStringParamsFromPlc looks the string ID up in PLC storage and returns
                // both the text and the font index to draw it with, so each label uses the font
                // stored with its string unless nFontIndex is overwritten afterwards.
                Utils.ReadStorageStringParamsFromPlc( iPriorityStrID, out strDisplayString, out nFontIndex, Plc );
                renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 480, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
                this.Drawer.Draw( renderingEntity );
            }

            strDisplayString = "";
            // The priority caption is read and drawn even when the priority is unknown; it sits at
            // x 410, left of the priority value at x 480 on the same row.
            Utils.ReadStorageStringParamsFromPlc( this.m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority, out strDisplayString, out nFontIndex, Plc );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 410, dispY, strDisplayString, m_FontDrawer, nFontIndex, 7, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            strDisplayString = "";
            // The title and the text beside the Esc button image at x 680 use fixed coordinates
            // with y 15, so they are not moved for a 480-high display.
            Utils.ReadStorageStringParamsFromPlc( m_AlarmsDluStruct.tADS.iHistDispTitleStrID, out strDisplayString, out nFontIndex, Plc );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 350, 15, strDisplayString, m_FontDrawer, nFontIndex, 7, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            strDisplayString = ""; 
            Utils.ReadStorageStringParamsFromPlc( m_AlarmsDluStruct.tADS.iSSEsc, out strDisplayString, out nFontIndex, Plc );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 720, 15, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // Display sub title entities (Alarm Group, Name, ID, Time Dates)
            dispY = 198;
            if( this.RemotePLC.DisplayHeight == 480 )
            {
                dispY = 138;
            }

            strDisplayString = "";
            // Subtitle row: the group caption at x 260, the group number at x 340 and the group
            // name at x 380 all share this y.
            Utils.ReadStorageStringParamsFromPlc( this.m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayGroup, out strDisplayString, out nFontIndex, Plc );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 260, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // The group number comes from the record itself, padded to two digits, so 5 prints as
            // 05 and 12 stays 12; nFontIndex is set to 1 by hand because no PLC string, and so no
            // stored font, goes with it.
            strDisplayString = dataToDisplay.byGroupID.ToString().PadLeft( 2, '0' );
            nFontIndex = 1;
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 340, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            strDisplayString = "";
            // The group name is read through the record's own string ID, so it is whatever text
            // the PLC stores under that ID, drawn in that string's font.
            Utils.ReadStorageStringParamsFromPlc( dataToDisplay.iGrpNameStrID, out strDisplayString, out nFontIndex, Plc );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 380, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // The ID row reuses the y of the priority row; the ID caption at x 320 and the number
            // at x 365 sit left of the priority caption at x 410.
            dispY = 165;
            if( this.RemotePLC.DisplayHeight == 480 )
            {
                dispY = 105;
            }

            strDisplayString = "";
            Utils.ReadStorageStringParamsFromPlc( this.m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayID, out strDisplayString, out nFontIndex, Plc );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 320, dispY, strDisplayString, m_FontDrawer, nFontIndex, 7, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // Alarm IDs are padded to three digits, so 7 prints as 007 and 42 as 042; a value
            // above 999 keeps all its digits because PadLeft never shortens.
            strDisplayString = dataToDisplay.iAlarmID.ToString().PadLeft( 3, '0' );
            nFontIndex = 1;
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 365, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            dispY = 142;
            if( this.RemotePLC.DisplayHeight == 480 )
            {
                dispY = 82;
            }
            strDisplayString = "";
            // The alarm name sits on its own row above the others, at y 142, or 82 on a 480-high
            // display, and is drawn with its stored font.
            Utils.ReadStorageStringParamsFromPlc( dataToDisplay.iAlarmNameStrID, out strDisplayString, out nFontIndex, Plc );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 370, dispY, strDisplayString, m_FontDrawer, nFontIndex, 0, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // Column header row: the Event caption at x 150, the date caption at x 250, the time
            // caption at x 350 and the duration caption at x 600 all share this y.
            dispY = 225;
            if( this.RemotePLC.DisplayHeight == 480 )
            {
                dispY = 165;
            }
            strDisplayString = "";
            Utils.ReadStorageStringParamsFromPlc( m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayDate, out strDisplayString, out nFontIndex, Plc );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 250, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // Event is a fixed word, not a PLC string, and it is drawn with whatever font index
            // the date caption read just before it returned.
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 150, dispY, "Event", m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            strDisplayString = "";
            Utils.ReadStorageStringParamsFromPlc( m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayTimeOn, out strDisplayString, out nFontIndex, Plc );
            // The time caption is the stored Time On string with its On suffix removed, so the
            // same stored text serves as a plain column header here.
            strDisplayString = strDisplayString.Replace( " On", "" );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 350, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // ON row: caption in the column at x 130, then the ON stamp's date and time in the
            // date and time columns; the ON row gets no duration.
            dispY = 270;
            if( this.RemotePLC.DisplayHeight == 480 )
            {
                dispY = 210;
            }
            strDisplayString = "";
            Utils.ReadStorageStringParamsFromPlc( m_AlarmsDluStruct.tADS.iHistDispTrgRiseStrID, out strDisplayString, out nFontIndex, Plc );
            // Any occurrence of the word Time preceded by a space is removed from the stored
            // trigger caption, and the font index that came with it is then replaced by the fixed
            // font 1.
            strDisplayString = strDisplayString.Replace( " Time", "" );

            nFontIndex = 1;
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 130, dispY, strDisplayString, m_FontDrawer, nFontIndex, 3, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // Bytes 0 to 3 of the ON stamp go to the time buffer and bytes 4 to 7 to the date
            // buffer, so both copies need the stamp to hold at least 8 bytes or Array.Copy throws.
            Array.Copy( dataToDisplay.byDateTimeON, 0, arrTempBytes, 0, arrTempBytes.Length );
            Array.Copy( dataToDisplay.byDateTimeON, 4, arrTempBytesDate, 0, arrTempBytesDate.Length );

            // The date converter prints stamp bytes 4, 5 and 6 as day/month/year, each padded to
            // two digits, so a day of 3 prints as 03.
            strDisplayString = convertDateByteArrayToString( arrTempBytesDate, en_DateFormat.DD_MM_YY );
            nFontIndex = 1;
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 250, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // HH_MM_SS prints bytes 2, 1 and 0 of the time buffer; byte 3 is not used in this
            // format.
            strDisplayString = convertTimeByteArrayToString( arrTempBytes, en_TimeFormat.HH_MM_SS );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 350, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            dispY = 225;
            if( this.RemotePLC.DisplayHeight == 480 )
            {
                dispY = 165;
            }
            strDisplayString = "";
            // This caption heads the column at x 600 where the OFF, ACK and RST rows draw their
            // durations.
            Utils.ReadStorageStringParamsFromPlc( m_AlarmsDluStruct.tADS.iHistDispDurationStrID, out strDisplayString, out nFontIndex, Plc );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 600, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // OFF row, 55 pixels below the ON row, laid out the same way as the ON row with its
            // caption forced to font 1.
            dispY = 325;
            if( this.RemotePLC.DisplayHeight == 480 )
            {
                dispY = 265;
            }
            strDisplayString = "";
            Utils.ReadStorageStringParamsFromPlc( m_AlarmsDluStruct.tADS.iHistDispTrgFallStrID, out strDisplayString, out nFontIndex, Plc );
            strDisplayString = strDisplayString.Replace( " Time", "" );

            nFontIndex = 1;
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 130, dispY, strDisplayString, m_FontDrawer, nFontIndex, 3, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // The OFF stamp is printed even when it is all zero, which shows as 00/00/00 and
            // 00:00:00; only the duration depends on the check below.
            Array.Copy( dataToDisplay.byDateTimeOFF, 0, arrTempBytes, 0, arrTempBytes.Length );
            Array.Copy( dataToDisplay.byDateTimeOFF, 4, arrTempBytesDate, 0, arrTempBytesDate.Length );

            strDisplayString = convertDateByteArrayToString( arrTempBytesDate, en_DateFormat.DD_MM_YY );
            nFontIndex = 1;
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 250, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            strDisplayString = convertTimeByteArrayToString( arrTempBytes, en_TimeFormat.HH_MM_SS );
            nFontIndex = 1;
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 350, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // BitConverter.ToInt16 over bytes 0 and 1 is zero only when both the seconds and the
            // minutes bytes are zero, so the OFF duration is computed and drawn only when at least
            // one of them is set.
            if( BitConverter.ToInt16( dataToDisplay.byDateTimeOFF, 0 ) != 0 )
            {
                // calcTimeDiff writes its borrows back into its first argument, so byDateTimeOFF
                // is changed by this call; it must stay after the OFF stamp has been printed
                // above, or the printed stamp would show the borrowed values. byDateTimeON is only
                // read.
                byTimeDiff = calcTimeDiff( dataToDisplay.byDateTimeOFF, dataToDisplay.byDateTimeON );

                Array.Copy( byTimeDiff, 0, arrTempBytes, 0, arrTempBytes.Length );
                Array.Copy( byTimeDiff, 4, arrTempBytesDate, 0, arrTempBytesDate.Length );

                // When both the day and month differences are zero the duration shows as HH:MM:SS
                // alone; otherwise the day, month and year differences are printed in date form
                // before it, so 2 days and 3 hours prints as 02/00/00  03:00:00.
                if( ( byTimeDiff[4] == 0 ) && ( byTimeDiff[5] == 0 ) )
                {
                    Array.Copy( byTimeDiff, 0, arrTempBytes, 0, arrTempBytes.Length );
                    strDisplayString = convertTimeByteArrayToString( arrTempBytes, en_TimeFormat.HH_MM_SS );

                    renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 600, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
                    this.Drawer.Draw( renderingEntity );
                }
                else
                {
                    strDisplayString = convertDateByteArrayToString( arrTempBytesDate, en_DateFormat.DD_MM_YY ) + "  " + convertTimeByteArrayToString( arrTempBytes, en_TimeFormat.HH_MM_SS );
                    nFontIndex = 1;
                    renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 600, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
                    this.Drawer.Draw( renderingEntity );
                }
            }

            // ACK row, laid out like the OFF row one step further down, at y 380 or 320 on a
            // 480-high display.
            dispY = 380;
            if( this.RemotePLC.DisplayHeight == 480 )
            {
                dispY = 320;
            }
            strDisplayString = "";
            Utils.ReadStorageStringParamsFromPlc( m_AlarmsDluStruct.tADS.iHistDispAckTimeStrID, out strDisplayString, out nFontIndex, Plc );
            strDisplayString = strDisplayString.Replace( " Time", "" );

            nFontIndex = 1;
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 130, dispY, strDisplayString, m_FontDrawer, nFontIndex, 3, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            Array.Copy( dataToDisplay.byDateTimeACK, 0, arrTempBytes, 0, arrTempBytes.Length );
            Array.Copy( dataToDisplay.byDateTimeACK, 4, arrTempBytesDate, 0, arrTempBytesDate.Length );

            strDisplayString = convertDateByteArrayToString( arrTempBytesDate, en_DateFormat.DD_MM_YY );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 250, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            strDisplayString = convertTimeByteArrayToString( arrTempBytes, en_TimeFormat.HH_MM_SS );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 350, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // Same rule as for OFF: the ACK duration, measured from the ON stamp, is drawn only
            // when the ACK seconds and minutes bytes are not both zero, and this call changes
            // byDateTimeACK after it has been printed.
            if( BitConverter.ToInt16( dataToDisplay.byDateTimeACK, 0 ) != 0 )
            {
                byTimeDiff = calcTimeDiff( dataToDisplay.byDateTimeACK, dataToDisplay.byDateTimeON );

                Array.Copy( byTimeDiff, 0, arrTempBytes, 0, arrTempBytes.Length );
                Array.Copy( byTimeDiff, 4, arrTempBytesDate, 0, arrTempBytesDate.Length );

                // Here the day/month/year form is built first and then replaced by the time alone
                // when days and months are both zero, which gives the same output as the if/else
                // used for the OFF duration.
                strDisplayString = convertDateByteArrayToString( arrTempBytesDate, en_DateFormat.DD_MM_YY ) + "  " + convertTimeByteArrayToString( arrTempBytes, en_TimeFormat.HH_MM_SS );

                if( ( byTimeDiff[4] == 0 ) && ( byTimeDiff[5] == 0 ) )
                {
                    Array.Copy( byTimeDiff, 0, arrTempBytes, 0, arrTempBytes.Length );
                    strDisplayString = convertTimeByteArrayToString( arrTempBytes, en_TimeFormat.HH_MM_SS );
                }
                nFontIndex = 1;
                renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 600, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
                this.Drawer.Draw( renderingEntity );
            }

            // RST row, the last one, at y 435 or 375 on a 480-high display.
            dispY = 435;
            if( this.RemotePLC.DisplayHeight == 480 )
            {
                dispY = 375;
            }
            strDisplayString = "";
            Utils.ReadStorageStringParamsFromPlc( m_AlarmsDluStruct.tADS.iHistDispRstTimeStrID, out strDisplayString, out nFontIndex, Plc );
            strDisplayString = strDisplayString.Replace( " Time", "" );

            nFontIndex = 1;
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 130, dispY, strDisplayString, m_FontDrawer, nFontIndex, 3, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            //convert time bytes
            Array.Copy( dataToDisplay.byDateTimeRST, 0, arrTempBytes, 0, arrTempBytes.Length );
            Array.Copy( dataToDisplay.byDateTimeRST, 4, arrTempBytesDate, 0, arrTempBytesDate.Length );

            strDisplayString = convertDateByteArrayToString( arrTempBytesDate, en_DateFormat.DD_MM_YY );
            nFontIndex = 1;
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 250, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            strDisplayString = convertTimeByteArrayToString( arrTempBytes, en_TimeFormat.HH_MM_SS );
            renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 350, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
            this.Drawer.Draw( renderingEntity );

            // The RST duration also counts from the ON stamp, not from ACK, so a reset one hour
            // after ON shows 01:00:00 whatever the ACK time was.
            if( BitConverter.ToInt16( dataToDisplay.byDateTimeRST, 0 ) != 0 )
            {
                byTimeDiff = calcTimeDiff( dataToDisplay.byDateTimeRST, dataToDisplay.byDateTimeON );

                Array.Copy( byTimeDiff, 0, arrTempBytes, 0, arrTempBytes.Length );
                Array.Copy( byTimeDiff, 4, arrTempBytesDate, 0, arrTempBytesDate.Length );

                strDisplayString = convertDateByteArrayToString( arrTempBytesDate, en_DateFormat.DD_MM_YY ) + "  " + convertTimeByteArrayToString( arrTempBytes, en_TimeFormat.HH_MM_SS );

                if( ( byTimeDiff[4] == 0 ) && ( byTimeDiff[5] == 0 ) )
                {
                    Array.Copy( byTimeDiff, 0, arrTempBytes, 0, arrTempBytes.Length );
                    strDisplayString = convertTimeByteArrayToString( arrTempBytes, en_TimeFormat.HH_MM_SS );
                }
                // nFontIndex is still 1 from the RST date drawn above, so this duration uses the
                // same fixed font as the other durations.
                renderingEntity = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 600, dispY, strDisplayString, m_FontDrawer, nFontIndex, 6, 0, -1, true );
                this.Drawer.Draw( renderingEntity );
            }
        }

        //Historic Display V2
        //ASSUMPTION: Time On <= Time off <= Time Ack <= Time Rst
        private Byte[] calcTimeDiff( Byte[] endTime, Byte[] startTime )
        {
            // A fresh zeroed array is the result for any end stamp earlier than the start, so a
            // reversed pair shows a zero duration instead of wrapped byte values.
            Byte[] retTimeDiff = new Byte[8];
            // The early exits compare the stamps from the most significant field down: year in
            // byte 6, month 5, day 4, hour 2, minute 1, second 0, stopping at the first field that
            // differs. Byte 3 is never compared, and equal stamps fall through to an all-zero
            // difference.
            if( endTime[6] < startTime[6] )
            {
                return retTimeDiff;
            }
            else if( endTime[6] == startTime[6] ) //YY == YY
            {
                if( endTime[5] < startTime[5] )
                {
                    return retTimeDiff;
                }

                else if( endTime[5] == startTime[5] )
                {
                    if( endTime[4] < startTime[4] )
                    {
                        return retTimeDiff;
                    }
                    else if( endTime[4] == startTime[4] ) // DD == DD
                    {
                        if( endTime[2] < startTime[2] )
                        {
                            return retTimeDiff;
                        }
                        else if( endTime[2] == startTime[2] )
                        {
                            if( endTime[1] < startTime[1] )
                            {
                                return retTimeDiff;
                            }
                            else if( endTime[1] == startTime[1] )
                            {
                                if( endTime[0] < startTime[0] )
                                {
                                    return retTimeDiff;
                                }
                            }
                        }
                    }
                }
            }

            // The days in the start month decide how much a day borrow adds: month 2 of a non-leap
            // year adds 28, month 4 adds 30, month 1 adds 31.
            Byte daysInMonth = (Byte)getDaysInMonth( startTime[5], startTime[6] );

            // Seconds borrow: with start 50 and end 10 the end second becomes 70 and the end
            // minute drops by one, giving 20 seconds. From here on the caller's endTime array
            // holds these borrowed values.
            if( startTime[0] > endTime[0] )//borrow from mins
            {
                endTime[0] += 60;
                endTime[1]--;
            }
            retTimeDiff[0] = (Byte)( endTime[0] - startTime[0] );

            // A borrow takes a zero minute or hour to 255, so those two are compared as signed
            // (-1) and the next borrow brings them back into range: 10:00:15 less 09:05:30 gives
            // 00:54:45.
            if( startTime[1] > (sbyte)endTime[1] )//borrow from hrs
            {
                endTime[1] += 60;
                endTime[2]--;
            }
            retTimeDiff[1] = (Byte)( endTime[1] - startTime[1] );

            if( startTime[2] > (sbyte)endTime[2] )//borrow from days
            {
                endTime[2] += 24;
                endTime[4]--;
            }
            retTimeDiff[2] = (Byte)( endTime[2] - startTime[2] );

            // Day borrow example: start day 28 of month 2, hour 22, year 23, and end day 1 of
            // month 3, hour 2, same year. The hour borrow gives 26 less 22, 4 hours, and drops the
            // end day to 0; the day borrow adds 28, giving 0 days and end month 2, so no month
            // borrow follows and the result is 4 hours.
            if( startTime[4] > endTime[4] ) //borrow from mnths
            {
                endTime[4] += daysInMonth;
                endTime[5]--;
            }
            retTimeDiff[4] = (Byte)( endTime[4] - startTime[4] );

            // Months borrow 12 from the year: start month 11 and end month 1 of the next year give
            // 1 plus 12 less 11, so 2 months, and the year difference drops to 0.
            if( startTime[5] > endTime[5] ) //borrow from yrs
            {
                endTime[5] += 12;
                endTime[6]--;
            }
            retTimeDiff[5] = (Byte)( endTime[5] - startTime[5] );
            retTimeDiff[6] = (Byte)( endTime[6] - startTime[6] );

            return retTimeDiff;
        }

        /// <summary>
        /// Month is read as stored in byte 5: 4, 6, 9 and 11 give 30, 2 gives 28 or 29, and any
        /// other value, including 0 or 13, gives 31.
        /// </summary>
        private int getDaysInMonth( int month, int year )
        {
            //Apr, June, Sep, Nov
            if( ( month == 4 ) || ( month == 6 ) || ( month == 9 ) || ( month == 11 ) )
            {
                return 30;
            }

            if( month == 2 ) //for feb
            {
                // The year is tested exactly as stored, so a byte of 24 counts as leap and 23 does
                // not, and 0 passes the 400 rule and counts as leap.
                if( ( ( year % 4 == 0 ) && ( year % 100 != 0 ) ) || ( year % 400 == 0 ) ) //leap year
                {
                    return 29;
                }
                return 28;
            }
            return 31;
        }

        private string convertDateByteArrayToString( Byte[] binTime, en_DateFormat dateFormat )
        {
            string strDD, strMM, strYY;
            string strDTConverted = "";

            // Reads bytes 0, 1 and 2 of the given buffer as day, month and year; the callers here
            // pass bytes 4 to 7 of a stamp. A value above 99 prints with three digits because
            // PadLeft only pads.
            strDD = binTime[0].ToString().PadLeft( 2, '0' );
            strMM = binTime[1].ToString().PadLeft( 2, '0' );
            strYY = binTime[2].ToString().PadLeft( 2, '0' );

            // A format value not listed in this switch leaves the result as an empty string.
            switch( dateFormat )
            {
                case en_DateFormat.DD_MM:
                    strDTConverted = strDD + "/" + strMM;
                    break;
                case en_DateFormat.MM_DD:
                    strDTConverted = strMM + "/" + strDD;
                    break;
                case en_DateFormat.DD_MM_YY:
                    strDTConverted = strDD + "/" + strMM + "/" + strYY;
                    break;
                case en_DateFormat.MM_DD_YY:
                    strDTConverted = strMM + "/" + strDD + "/" + strYY;
                    break;
            }
            return strDTConverted;
        }

        /// <summary>
        /// Byte 0 is seconds, byte 1 minutes, byte 2 hours, so HH_MM_SS prints bytes 2:1:0.
        /// </summary>
        private string convertTimeByteArrayToString( Byte[] binTime, en_TimeFormat timeFormat )
        {
            string strHH, strMM, strSS, strAmPm = "";
            string strTMConverted = "";

            strSS = binTime[0].ToString().PadLeft( 2, '0' );
            strMM = binTime[1].ToString().PadLeft( 2, '0' );
            strHH = binTime[2].ToString().PadLeft( 2, '0' );
            switch( timeFormat )
            {
                case en_TimeFormat.HH_MM:
                    strTMConverted = strHH + ":" + strMM;
                    break;
                case en_TimeFormat.HH_MM_SS:
                    strTMConverted = strHH + ":" + strMM + ":" + strSS;
                    break;
                case en_TimeFormat.DDD:
                    // Day-name formats ignore the clock fields and read byte 3 instead, 1 for
                    // Sunday up to 7 for Saturday; any other value gives an empty string.
                    switch( binTime[3] )
                    {
                        case 1:
                            strTMConverted = "Sun";
                            break;
                        case 2:
                            strTMConverted = "Mon";
                            break;
                        case 3:
                            strTMConverted = "Tue";
                            break;
                        case 4:
                            strTMConverted = "Wed";
                            break;
                        case 5:
                            strTMConverted = "Thu";
                            break;
                        case 6:
                            strTMConverted = "Fri";
                            break;
                        case 7:
                            strTMConverted = "Sat";
                            break;
                    }
                    break;
                case en_TimeFormat.DDDDDDDDD:
                    switch( binTime[3] )
                    {
                        case 1:
                            strTMConverted = "Sunday";
                            break;
                        case 2:
                            strTMConverted = "Monday";
                            break;
                        case 3:
                            strTMConverted = "Tuesday";
                            break;
                        case 4:
                            strTMConverted = "Wednesday";
                            break;
                        case 5:
                            strTMConverted = "Thursday";
                            break;
                        case 6:
                            strTMConverted = "Friday";
                            break;
                        case 7:
                            strTMConverted = "Saturday";
                            break;
                    }
                    break;

                case en_TimeFormat.HH_MM_AM_PM:
                case en_TimeFormat.HH_MM_SS_AM_PM:
                    // 12-hour formats: hours 13 to 23 drop by 12 and get PM, 12 stays 12 with PM,
                    // and 0 to 11 keep their number with AM, so hour 0 prints as 00 AM and 15 as
                    // 03 PM.
                    if( binTime[2] >= 12 )
                    {
                        if( binTime[2] > 12 )
                        {
                            strHH = ( binTime[2] - 12 ).ToString().PadLeft( 2, '0' );
                        }
                        strAmPm = "PM";
                    }
                    else
                    {
                        strAmPm = "AM";
                    }
                    strTMConverted = strHH + ":" + strMM + " " + strAmPm;
                    // The HH:MM form with the suffix is always built first and replaced by the
                    // form with seconds only for HH_MM_SS_AM_PM.
                    if( timeFormat == en_TimeFormat.HH_MM_SS_AM_PM )
                    {
                        strTMConverted = strHH + ":" + strMM + ":" + strSS + " " + strAmPm;
                    }
                    break;
            }
            return strTMConverted;
        }

        /* Helper Methods*/

        private byte[] convertHexTimeBytesToDec( byte[] hexTime )
        {
            // Each byte is read as two packed decimal digits: its hex text is parsed back as a
            // decimal number. The result is a new array of the same length, and the input array is
            // not changed.
            Byte[] decTime = new Byte[ hexTime.Length ];
            for( int i = 0; i < hexTime.Length; i++ )
            {
                try
                {
                    // 0x25 gives the text 25 and so the value 25, and 0x09 gives 9; a byte such as
                    // 0x1A gives 1A, which Convert.ToByte rejects, so the empty catch leaves that
                    // entry at 0.
                    decTime[i] = Convert.ToByte( hexTime[i].ToString( "X" ) );
                }
                catch { }
            }

            return decTime;
        }

        /*###################################*/
        /*############## Groups List ########*/
        /*###################################*/

        private void handleAlarmGroupsListDisplay()
        {
            Byte[] arrAlarmsData;

            //Background rectangle
            FlatRectangleEntity flatrectangleBackground = new FlatRectangleEntity();
            // A full-display rectangle in colour index 7 goes down before the static group-list
            // parts are drawn onto it.
            flatrectangleBackground.Left = 0;
            flatrectangleBackground.Top = 0;
            flatrectangleBackground.Width = this.RemotePLC.DisplayWidth;
            flatrectangleBackground.Height = this.RemotePLC.DisplayHeight;
            flatrectangleBackground.FlatColorIndex = 7;
            this.Drawer.Draw( flatrectangleBackground );

            //Inner rectangle
            drawGroupsListDisplayStaticElements();

            arrAlarmsData = new Byte[0];
            // readAlarmsDisplayData replaces the empty array through ref; if it stays empty the
            // screen keeps only the static parts. A non-empty buffer must hold a header and
            // byNumOfItems group records, since Array.Copy throws when asked to read past its end.
            readAlarmsDisplayData( en_ScreenStatus.AlarmGroupList, ref arrAlarmsData );

            if( arrAlarmsData.Length == 0 )
            {
                return;
            }

            // initialize upper coordinates of 1st line of Group List
            int iLineCoordY = ( this.RemotePLC.DisplayHeight - 240 ) / 2 + 68;

            // The start row above centers a 240-pixel-high area on the display and adds 68, so a
            // 272-high display starts at 84 and a 480-high one at 188. Parsing then walks the
            // buffer with this offset, header first.
            int iWorkingOffset = 0;
            Byte[] byInputBuffer = new Byte[Utils.AlarmDataHeader.GetSize()];
            Array.Copy( arrAlarmsData, iWorkingOffset, byInputBuffer, 0, byInputBuffer.Length );
            Utils.AlarmDataHeader alarmListHeader = new Utils.AlarmDataHeader( byInputBuffer );
            iWorkingOffset += byInputBuffer.Length;

            // The buffer is only used when the header's type matches the group-list screen;
            // otherwise no rows and no conditional elements are drawn.
            if( alarmListHeader.byType != (int)en_ScreenStatus.AlarmGroupList )
            {
                return;
            }

            // Records follow the header back to back, each AlarmGroupRecord.GetSize() bytes long,
            // and byNumOfItems says how many to read; a count of 0 draws no rows but still draws
            // the conditional elements.
            for( int i = 0; i < alarmListHeader.byNumOfItems; i++ )
            {
                //transfer single alarm record
                byInputBuffer = new Byte[Utils.AlarmGroupRecord.GetSize()];
                Array.Copy( arrAlarmsData, iWorkingOffset, byInputBuffer, 0, byInputBuffer.Length );
                Utils.AlarmGroupRecord groupRecord = new Utils.AlarmGroupRecord( byInputBuffer );
                iWorkingOffset += byInputBuffer.Length;

                // The row position goes by ref, so whatever drawSingleGroupRecord leaves in
                // iLineCoordY is where the next group is drawn.
                drawSingleGroupRecord( ref iLineCoordY, groupRecord );
            }

            // The header's byScreenData goes to the conditional-elements drawer only after all
            // rows have been drawn.
            drawConditionalAlarmScreenElements( alarmListHeader.byScreenData, en_ScreenStatus.AlarmGroupList );

        }

        /// <summary>
        /// Same steps as handleAlarmGroupsListDisplay, but with the V2 static parts, row drawer and
        /// conditional drawer, and a first row at a fixed y instead of one centered on the display
        /// height.
        /// </summary>
        private void handleAlarmGroupsListDisplayV2()
        {
            Byte[] arrAlarmsData;

            //Background rectangle
            FlatRectangleEntity flatrectangleBackground = new FlatRectangleEntity();
            flatrectangleBackground.Left = 0;
            flatrectangleBackground.Top = 0;
            flatrectangleBackground.Width = this.RemotePLC.DisplayWidth;
            flatrectangleBackground.Height = this.RemotePLC.DisplayHeight;
            flatrectangleBackground.FlatColorIndex = 7;
            this.Drawer.Draw( flatrectangleBackground );

            //Inner rectangle

            drawGroupsListDisplayStaticElementsV2();

            arrAlarmsData = new Byte[0];
            readAlarmsDisplayData( en_ScreenStatus.AlarmGroupList, ref arrAlarmsData );

            if( arrAlarmsData.Length == 0 )
            {
                return;
            }

            // Initialize Line coordY
            int lineCoordY = 80 + 8;

            // Rows start at y 88 whatever the display height.
            int iWorkingOffset = 0;
            Byte[] byInputBuffer = new Byte[Utils.AlarmDataHeader.GetSize()];
            Array.Copy( arrAlarmsData, iWorkingOffset, byInputBuffer, 0, byInputBuffer.Length );
            Utils.AlarmDataHeader alarmListHeader = new Utils.AlarmDataHeader( byInputBuffer );
            iWorkingOffset += byInputBuffer.Length;
            if( alarmListHeader.byType != (int)en_ScreenStatus.AlarmGroupList )
            {
                return;
            }

            for( int i = 0; i < alarmListHeader.byNumOfItems; i++ )
            {
                //transfer single alarm record
                byInputBuffer = new Byte[Utils.AlarmGroupRecord.GetSize()];
                Array.Copy( arrAlarmsData, iWorkingOffset, byInputBuffer, 0, byInputBuffer.Length );
                Utils.AlarmGroupRecord groupRecord = new Utils.AlarmGroupRecord( byInputBuffer );
                iWorkingOffset += byInputBuffer.Length;

                drawSingleGroupRecordV2( ref lineCoordY, groupRecord );
            }

            drawConditionalAlarmScreenElementsV2( alarmListHeader.byScreenData, en_ScreenStatus.AlarmGroupList );
        }

        /*#####################################*/
        /*############## Alarms List ##########*/
        /*#####################################*/

        private void handleAlarmAlarmsListDisplay()
        {
            // This handler reads the data before drawing the background and static parts; those
            // parts are drawn whatever comes back, and the rows only after them.
            Byte[] arrDataToSend = new Byte[0];

            readAlarmsDisplayData( en_ScreenStatus.AlarmsList, ref arrDataToSend );

            // initialize upper coordinates of 1st line of Alarm List
            int iLineCoordY = ( this.RemotePLC.DisplayHeight - 240 ) / 2 + 68;

            int iWorkingOffset = 0;

            FlatRectangleEntity flatrectangleBackground = new FlatRectangleEntity();
            flatrectangleBackground.Left = 0;
            flatrectangleBackground.Top = 0;
            flatrectangleBackground.Width = this.RemotePLC.DisplayWidth;
            flatrectangleBackground.Height = this.RemotePLC.DisplayHeight;
            flatrectangleBackground.FlatColorIndex = 7;
            this.Drawer.Draw( flatrectangleBackground );

            //Inner rectangle
            drawAlarmsListDisplayStaticElements();

            // A missing buffer, or one shorter than a header, stops here before any parsing,
            // leaving only the background and static parts.
            if( arrDataToSend == null || arrDataToSend.Length < Utils.AlarmDataHeader.GetSize() )
            {
                return;
            }

            byte[] byInputBuffer = new Byte[Utils.AlarmDataHeader.GetSize()];
            Array.Copy( arrDataToSend, iWorkingOffset, byInputBuffer, 0, byInputBuffer.Length );
            Utils.AlarmDataHeader alarmListHeader = new Utils.AlarmDataHeader( byInputBuffer );
            iWorkingOffset += byInputBuffer.Length;

            if( alarmListHeader.byType != (int)en_ScreenStatus.AlarmsList )
            {
                return;
            }

            // iGrpID starts empty and is filled from the first record, so the group number header
            // is drawn once, from the first alarm's group; later records' group IDs are not shown.
            string iGrpID = "";
            // The loop runs from 1 to byNumOfItems inclusive, so it reads exactly byNumOfItems
            // AlarmRecord blocks after the header.
            for( int i = 1; i <= alarmListHeader.byNumOfItems; i++ )
            {
                //transfer single alarm record
                byInputBuffer = new Byte[Utils.AlarmRecord.GetSize()];
                Array.Copy( arrDataToSend, iWorkingOffset, byInputBuffer, 0, byInputBuffer.Length );
                Utils.AlarmRecord alarmRecord = new Utils.AlarmRecord( byInputBuffer );
                iWorkingOffset += byInputBuffer.Length;

                if( iGrpID == "" )
                {
                    iGrpID = alarmRecord.byGroupID.ToString().PadLeft( 2, '0' );

                    // for header at top right
                    Rectangle grpOuputRectangle = new Rectangle() { X = ( this.RemotePLC.DisplayWidth - 320 ) / 2 + 80, Y = ( this.RemotePLC.DisplayHeight - 240 ) / 2 + 4, Width = 34, Height = 28 };

                    // The group box sits 80 pixels into the centered 320x240 area and 4 below its
                    // top, x 320 and y 124 on an 800x480 display; the box goes through
                    // CalculateTextPosition with MiddleCenter alignment, and the returned X and Y
                    // are where the text is drawn.
                    grpOuputRectangle = this.m_FontDrawer.CalculateTextPosition( grpOuputRectangle, FontDrawer.en_TextAlignment.MiddleCenter, iGrpID, 1 );
                    Evteria.RemoteOperator.Entities.SimpleTextEntity txtGrpID = new Evteria.RemoteOperator.Entities.SimpleTextEntity( grpOuputRectangle.X, grpOuputRectangle.Y, iGrpID, m_FontDrawer, 1, 6, 103, -1, false );
                    this.Drawer.Draw( txtGrpID );
                }

                // The ON time goes through convertHexTimeBytesToDec before the row drawer sees it,
                // so 0x25 reaches it as 25.
                alarmRecord.byTimeOn = convertHexTimeBytesToDec( alarmRecord.byTimeOn );

                // The row position goes by ref, so the next alarm is drawn wherever
                // drawSingleAlarmRecord leaves iLineCoordY.
                drawSingleAlarmRecord( ref iLineCoordY, alarmRecord );
            }

            drawConditionalAlarmScreenElements( alarmListHeader.byScreenData, en_ScreenStatus.AlarmsList );
        }

        /// <summary>
        /// V2 alarm list: no full-display rectangle is drawn here, only the V2 static parts; rows
        /// start at the fixed y 88 and the group number goes at the fixed point x 520, y 15.
        /// </summary>
        private void handleAlarmAlarmsListDisplayV2()
        {
            Byte[] arrDataToSend = new Byte[0];

            readAlarmsDisplayData( en_ScreenStatus.AlarmsList, ref arrDataToSend );

            int lineCoordY = 80 + 8;

            int iWorkingOffset = 0;

            //Inner rectangle
            drawAlarmsListDisplayStaticElementsV2();

            // Same guard as the first alarm list: a missing or too-short buffer leaves only the V2
            // static parts.
            if( arrDataToSend == null || arrDataToSend.Length < Utils.AlarmDataHeader.GetSize() )
            {
                return;
            }

            byte[] byInputBuffer = new Byte[Utils.AlarmDataHeader.GetSize()];
            Array.Copy( arrDataToSend, iWorkingOffset, byInputBuffer, 0, byInputBuffer.Length );
            Utils.AlarmDataHeader alarmListHeader = new Utils.AlarmDataHeader( byInputBuffer );
            iWorkingOffset += byInputBuffer.Length;
            if( alarmListHeader.byType != (int)en_ScreenStatus.AlarmsList )
            {
                return;
            }
            string iGrpID = "";
            for( int i = 1; i <= alarmListHeader.byNumOfItems; i++ )
            {
                //transfer single alarm record
                byInputBuffer = new Byte[Utils.AlarmRecord.GetSize()];
                Array.Copy( arrDataToSend, iWorkingOffset, byInputBuffer, 0, byInputBuffer.Length );
                Utils.AlarmRecord alarmRecord = new Utils.AlarmRecord( byInputBuffer );
                iWorkingOffset += byInputBuffer.Length;

                if( iGrpID == "" )
                {
                    iGrpID = alarmRecord.byGroupID.ToString().PadLeft( 2, '0' );
                    Evteria.RemoteOperator.Entities.SimpleTextEntity txtGrpID = new Evteria.RemoteOperator.Entities.SimpleTextEntity( 520, 15, iGrpID, m_FontDrawer, 1, 6, 103, -1, true );
                    this.Drawer.Draw( txtGrpID );
                }

                // Same conversion as in the first layout, applied before the V2 row drawer formats
                // the ON time.
                alarmRecord.byTimeOn = convertHexTimeBytesToDec( alarmRecord.byTimeOn );

                drawSingleAlarmRecordV2( ref lineCoordY, alarmRecord );
            }

            // The V2 conditional drawer gets the header's byScreenData after all rows are drawn.
            drawConditionalAlarmScreenElementsV2( alarmListHeader.byScreenData, en_ScreenStatus.AlarmsList );
        }

        /*#####################################*/
        /*########## Alarm Details #############*/
        /*#####################################*/

        private void handleAlarmDetailsDisplay()
        {
            Byte[] arrAlarmsData;
            int iWorkingOffset;
            Byte[] byInputBuffer;

            // The details panel is a 320x240 rectangle in colour index 104, centered horizontally
            // and 4 pixels below the vertically centered position, so left 240 and top 124 on an
            // 800x480 display.
            FlatRectangleEntity flatrectangleBackground = new FlatRectangleEntity();
            flatrectangleBackground.Left = ( this.RemotePLC.DisplayWidth - 320 ) / 2;
            flatrectangleBackground.Top = ( this.RemotePLC.DisplayHeight - 240 ) / 2 + 4;
            flatrectangleBackground.Width = 320;
            flatrectangleBackground.Height = 240;
            flatrectangleBackground.FlatColorIndex = 104;

            this.Drawer.Draw( flatrectangleBackground );

            arrAlarmsData = new Byte[0];
            iWorkingOffset = 0;

            // The buffer is read only after the panel is drawn, so a failed or empty read still
            // leaves the blank panel on screen.
            readAlarmsDisplayData( en_ScreenStatus.AlarmDetails, ref arrAlarmsData );

            if( arrAlarmsData == null || arrAlarmsData.Length < Utils.AlarmDataHeader.GetSize() )
            {
                return;
            }

            byInputBuffer = new Byte[Utils.AlarmDataHeader.GetSize()];
            Array.Copy( arrAlarmsData, iWorkingOffset, byInputBuffer, 0, byInputBuffer.Length );
            Utils.AlarmDataHeader alarmListHeader = new Utils.AlarmDataHeader( byInputBuffer );
            iWorkingOffset += byInputBuffer.Length;
            // A header of any other type stops here, so nothing but the panel is drawn.
            if( alarmListHeader.byType != (int)en_ScreenStatus.AlarmDetails )
            {
                return;
            }

            //transfer single alarm record
            byInputBuffer = new Byte[Utils.AlarmDetails.GetSize()];
            // Exactly one AlarmDetails record follows the header; byNumOfItems is not read, and
            // the offset is not advanced since nothing else is parsed.
            Array.Copy( arrAlarmsData, iWorkingOffset, byInputBuffer, 0, byInputBuffer.Length );
            Utils.AlarmDetails alarmRecord = new Utils.AlarmDetails( byInputBuffer );

            // Convert Time Bytes from Hex to decimal
            alarmRecord.byDateTime = convertHexTimeBytesToDec( alarmRecord.byDateTime );

            // The details drawer gets the record with its date-time already converted, and the
            // conditional elements are drawn after it, as in the list screens.
            drawAlarmDetailsDisplayElement( alarmRecord );

            drawConditionalAlarmScreenElements( alarmListHeader.byScreenData, en_ScreenStatus.AlarmDetails );

        }
    }
}
