/*
 * Holds one trend's display buffers: a fixed-length array of 16-bit samples per curve, plus each
 * curve's number, color, draw flag and range. ResetCurveData must run first, because the curve
 * array is null after construction and every curve method needs it. SoftResetCurvesData can later
 * blank and resize the sample buffers while keeping the per-curve settings. SetCurveData writes
 * incoming bytes in, either replacing or scrolling each buffer, and the getters read values back
 * by curve index.
 */
using System;

namespace Evteria.RemoteOperator.Trends
{
	internal class TrendHmiData
	{
        /// <summary>
        /// Equals short.MinValue and fills every sample slot that holds no data yet.
        /// </summary>
        private const short TREND_SAMPLE_NULL = -32768;

        /// <summary>
        /// Both types are structs, so curves are changed in place through m_TrendHmi.Curves[i].
        /// Copying an element, or m_TrendHmi itself, to a local and changing that copy would leave
        /// the stored data as it was.
        /// </summary>
        private struct CurveData
        {
            public int      CurveNumber;
            public short[]  CurveSamples;
            public int      Color;
            public bool     Draw;
            public short    Minimum;
            public short    Maximum;
        }

        struct TrendHmi
        {
            public int         Guid;
            public CurveData[] Curves;

            public int  FifoOutIndex;
            public bool HistoryOnPreviousCycle;
            public bool StopOnPreviousCycle;
        }

        TrendHmi m_TrendHmi;

		public TrendHmiData()
		{
            m_TrendHmi = new TrendHmi();
		}

        public int Guid
        {
            get { return m_TrendHmi.Guid; }
            set { m_TrendHmi.Guid = value; }
        }

        public int FifoOutIndex
        {
            get { return m_TrendHmi.FifoOutIndex; }
            set { m_TrendHmi.FifoOutIndex = value; }
        }

        public bool HistoryOnPreviousCycle
        {
            get { return m_TrendHmi.HistoryOnPreviousCycle; }
            set { m_TrendHmi.HistoryOnPreviousCycle = value; }
        }

        public bool StopOnPreviousCycle
        {
            get { return m_TrendHmi.StopOnPreviousCycle; }
            set { m_TrendHmi.StopOnPreviousCycle = value; }
        }

        /// <summary>
        /// Builds a new curve array, so earlier colors, numbers, draw flags and ranges return to
        /// their defaults. It then fills each curve's samples with TREND_SAMPLE_NULL.
        /// </summary>
        public void ResetCurveData(int numOfCurves, int numOfPointsToDisplay)
        {
            m_TrendHmi.Curves = new CurveData[numOfCurves];
            for (int i = 0; i < numOfCurves; i++)
            {
                m_TrendHmi.Curves[i].CurveSamples = new short[numOfPointsToDisplay];
                for (int j = 0; j < numOfPointsToDisplay; j++)
                    m_TrendHmi.Curves[i].CurveSamples[j] = TrendHmiData.TREND_SAMPLE_NULL;
            }
        }

        /// <summary>
        /// Keeps the existing curves and their settings and only replaces each sample buffer with a
        /// blank one of the new length. ResetCurveData must have run first.
        /// </summary>
        public void SoftResetCurvesData(int numOfPointsToDisplay)
        {
            int numOfCurves = m_TrendHmi.Curves.Length;
            for (int i = 0; i < numOfCurves; i++)
            {
                m_TrendHmi.Curves[i].CurveSamples = new short[numOfPointsToDisplay];
                for (int j = 0; j < numOfPointsToDisplay; j++)
                    m_TrendHmi.Curves[i].CurveSamples[j] = TrendHmiData.TREND_SAMPLE_NULL;
            }
        }

        /// <summary>
        /// curveData holds the curves back to back, with pointsToAdd 16-bit samples each in
        /// BitConverter's platform byte order. Curve i, sample j therefore sits at byte
        /// pointsToAdd*2*i + 2*j; with 3 points, curve 1 sample 2 is at 6 + 4 = 10. Curves whose
        /// buffer is shorter than pointsToAdd are skipped and keep their old samples.
        /// </summary>
        public void SetCurveData(byte[] curveData, int pointsToAdd, bool forceResetData)
        {
            for (int i = 0; i < m_TrendHmi.Curves.Length; i++)
            {
                int maxNumOfPointsInCurve = m_TrendHmi.Curves[i].CurveSamples.Length;
                if (pointsToAdd <= maxNumOfPointsInCurve)
                {
                    if (pointsToAdd == maxNumOfPointsInCurve)
                    {
                        //Fill the entire buffer
                        for (int j = 0; j < pointsToAdd; j++)
                        {
                            m_TrendHmi.Curves[i].CurveSamples[j] = BitConverter.ToInt16(curveData, pointsToAdd * 2 * i + 2 * j);
                        }
                    }
                    else
                    {
                        // A shorter batch scrolls the curve: the samples after the first
                        // pointsToAdd move to the front and the batch is appended. With a buffer
                        // of 5 and 2 new points, old slots 2–4 become 0–2 and the new points fill
                        // 3–4.
                        int oldNumOfSamplesToShift = pointsToAdd;
                        short[] temp = new short[m_TrendHmi.Curves[i].CurveSamples.Length];


                        Array.Copy(m_TrendHmi.Curves[i].CurveSamples, oldNumOfSamplesToShift, temp, 0, maxNumOfPointsInCurve - oldNumOfSamplesToShift);
                        for (int j = 0; j < pointsToAdd; j++)
                        {
                            temp[maxNumOfPointsInCurve - oldNumOfSamplesToShift + j] = BitConverter.ToInt16(curveData, pointsToAdd * 2 * i + 2 * j);
                        }

                        Array.Copy(temp, 0, m_TrendHmi.Curves[i].CurveSamples, 0, maxNumOfPointsInCurve);

                        // Blanks the kept older part so only the new batch remains visible. With
                        // pointsToAdd 0 this blanks the whole curve.
                        if (forceResetData)
                        {
                            for (int j = 0; j < maxNumOfPointsInCurve - oldNumOfSamplesToShift; j++)
                                m_TrendHmi.Curves[i].CurveSamples[j] = TrendHmiData.TREND_SAMPLE_NULL;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the raw stored value, which is TREND_SAMPLE_NULL for a slot not yet filled.
        /// Indices are not checked here, so out-of-range ones throw.
        /// </summary>
        public short GetCurveData(int curveIndex, int sampleIndex)
        {
            return m_TrendHmi.Curves[curveIndex].CurveSamples[sampleIndex];
        }

        public void SetColor(int curveIndex, int color)
        {
            m_TrendHmi.Curves[curveIndex].Color = color;
        }

        public int GetColor(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].Color;
        }

        public void SetCurveNumber(int curveIndex, int curveNumber)
        {
            m_TrendHmi.Curves[curveIndex].CurveNumber = curveNumber;
        }

        public int GetCurveNumber(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].CurveNumber;
        }

        public void SetDraw(int curveIndex, bool draw)
        {
            m_TrendHmi.Curves[curveIndex].Draw = draw;
        }

        public bool GetDraw(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].Draw;
        }

        public void SetMinimum(int curveIndex, short minimum)
        {
            m_TrendHmi.Curves[curveIndex].Minimum = minimum;
        }

        public short GetMinimum(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].Minimum;
        }

        public void SetMaximum(int curveIndex, short maximum)
        {
            m_TrendHmi.Curves[curveIndex].Maximum = maximum;
        }

        public short GetMaximum(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].Maximum;
        }

        public int GetNumOfCurves()
        {
            return m_TrendHmi.Curves.Length;
        }

        public int GetNumOfSamplesInCurve(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].CurveSamples.Length;
        }
	}
}
