using System;

namespace SirenNet
{
    /// <summary>
    /// Siren class to access SirenNet from C#, VB .Net, and IronPython.
    /// Note that SirenNet runs unmanaged code and thefore can crash Visual Studio. Please run
    /// Siren from a debug IDE that is separate from VS for debugging purposes.  You can do this using
    /// the IDE's Attach to Process, and then attaching to SirenNet.exe.
    /// </summary>
    public class Siren
    {
        // Create a new Siren object
        private siren.SirenCom m_siren = new siren.SirenCom();
        #region Fuctions for general use
        /// <summary>
        /// Get Siren version
        /// </summary>
        public string Version()
        {
            // This is a fixed string set in the wrapper; it is not read from the engine.
            return "0.1";
        }
        /// <summary>
        /// Open an existing Siren file
        /// </summary>
        /// <param name="path">Full path to Siren file, i.e., "c:\siren\siren_file.¼"</param>
        /// <returns>Returns 0 for success and negative number for failure</returns>
        public int Open(string path)
        {
            // The engine's status code is returned unchanged: 0 means success and negative values
            // mean failure.
            return m_siren.Open(path);
        }
        /// <summary>
        /// Run analysis on current Siren file
        /// </summary>
        /// <param name="ihist">Time history to use for analysis (1,2,3,..)</param>
        /// <returns>Returns 0 for success and negative number for failure</returns>
        public int Analyse(int ihist)
        {
            // The cast to short wraps silently for values above 32767. For example, 32768 becomes
            // -32768, so the engine would receive a negative history index.
            return m_siren.Analyse((short)ihist);
        }
        /// <summary>
        /// Save current Siren file
        /// </summary>
        /// <returns>Returns 0 for success and negative number for failure</returns>
        public int SaveFile()
        {
            // The engine's status is returned as is.
            return m_siren.Save();
        }
        /// <summary>
        /// Save current Siren file with analysis results
        /// </summary>
        /// <returns>Returns 0 for success and negative number for failure</returns>
        public int SaveFileWithResults()
        {
            // The engine's status is returned as is.
            return m_siren.SaveWithResults();
        }
        /// <summary>
        /// Save current Siren as to a new file
        /// </summary>
        /// <param name="path">Full path of new Siren file as in "c:\siren\new_siren_file.¼"</param>
        /// <returns>Returns 0 for success and negative number for failure</returns>
        public int SaveFileAs(string path)
        {
            // The engine's status is returned as is.
            return m_siren.SaveAs(path);
        }
        /// <summary>
        /// Close the current Siren file.  This fuction will ask the user if the file should be 
        /// saved first.  This CAN NOT be disabled by the SirenNet code.  
        /// </summary>
        /// <returns>Returns 0 for success and negative number for failure</returns>
        public int CloseFile()
        {
            // The engine may show a save prompt here. Unattended scripts can block until a user
            // answers it.
            return m_siren.Close();
        }
        /// <summary>
        /// Get the time of a point in a time history
        /// </summary>
        /// <param name="iTimeHist">Time history, (1, 2, 3, ...)</param>
        /// <param name="iPoint">Time history time step #, (1, 2, 3, ...)</param>
        /// <returns>Returns time history point time (seconds)</returns>
        public double GetPointTime(int iTimeHist, int iPoint)
        {
            // Both indices are narrowed to short. A time step number above 32767 wraps to a
            // negative value instead of raising an error.
            return m_siren.GetPointTime((short)iTimeHist, (short)iPoint);
        }
        /// <summary>
        /// Get total # of nodes in current model
        /// </summary>
        /// <returns>Returns total number of nodes</returns>
        public int NumNodes()
        {
            return m_siren.GetNumNodes();
        }
        /// <summary>
        /// Get the total number of Siren time histories
        /// </summary>
        /// <returns>Returns total number of time histories</returns>
        public int NumHist()
        {
            return m_siren.GetNumTimeHist();
        }
        /// <summary>
        /// Get the number of time history data points (values)
        /// </summary>
        /// <param name="iTimeHist">Time history index, (1, 2, 3, ...)</param>
        /// <returns>Returns number of time history data points</returns>
        public int GetNumberofTimeHistPoints(int iTimeHist)
        {
            // iTimeHist is narrowed to short before the call.
            return m_siren.GetTimeHistPoints((short)iTimeHist);
        }
        /// <summary>
        /// Get time history name
        /// </summary>
        /// <param name="iTimeHist">Time history index, (1, 2, 3, ...)</param>
        /// <returns>Returns the name of the time history as a string</returns>
        public string GetTimeHistoryName(int iTimeHist)
        {
            // iTimeHist is narrowed to short before the call.
            return m_siren.GetTimeHistoryString((short)iTimeHist);
        }
        /// <summary>
        /// Get time step of current time history
        /// </summary>
        /// <returns>Returns time step of time history</returns>
        public double GetTimeStep()
        {
            double step;
            // The status from the engine is ignored, and the value comes back only through the out
            // parameter.
            m_siren.GetResTimeStep(out step);
            return step;
        }
        /// <summary>
        /// Get node number at level i, where level 1 is defined as Z=0.0
        /// </summary>
        /// <param name="iNode">Siren user (not ID!) defined node number in Siren model</param>
        /// <returns>Returns Siren 'level' (number) of node; 1 is defined as Z = 0.0</returns>
        public double NodeLevel(int iNode)
        {
            double level = 0;
            // The engine's status is ignored. If it does not write the out value, the 0 set above
            // is returned.
            m_siren.GetNodeLevel((short)iNode, out level);
            return level;
        }
        /// <summary>
        /// Get the number of time points in a given analysis time history
        /// </summary>
        /// <param name="iHist">Time history index, (1, 2, 3, ...)</param>
        /// <returns>Returns the number of time points in the analysis</returns>
        public int GetNumAnalysisTimeSteps(int iHist)
        {
            // iHist is narrowed to short before the call.
            return m_siren.GetNumResPoints((short)iHist);
        }
        /// <summary>
        /// Get the number of time steps between output nodes. 
        /// </summary>
        /// <returns>Returns 1 if output at every analysis time step, 2 for every other step, etc</returns>
        public int GetStepsBetweenOutput()
        {
            return m_siren.GetOutputSteps();
        }
        /// <summary>
        /// Get the time value for a given time point index
        /// </summary>
        /// <param name="iTimePoint">Data index (1, 2, 3 ...)</param>
        /// <returns>Returns the time value at the specified index point</returns>
        public double GetTimeforResultPoint(int iTimePoint)
        {
            // iTimePoint is passed as a full int, unlike most indices here, which are narrowed to
            // short.
            return m_siren.GetResTimePoint(iTimePoint);
        }
        /// <summary>
        /// Get peak abosolute acceleration response (PAA) for given node and time history; damping is fixed at 5%
        /// </summary>
        /// <param name="iHist">Time history index, (1, 2, 3, ...)</param>
        /// <param name="dPeriod">Pass blank reference to get period of the PAA in Seconds</param>
        /// <returns>Returns the PAA value, or NaN if the spectrum could not be generated</returns>
        public double NodeAccRS(int iHist, ref double dPeriod)
        {
            // The engine receives damping as 5.0 here. The export methods below pass the caller's
            // dDamp through unchanged, so the value they need follows their own documented
            // convention, not this one.
            double dDamp = 5.0;
            // The spectrum always goes into slot 1, which overwrites whatever a previous
            // GenerateAbsAccRS or NodeAccRS call stored there. A failed generation returns NaN
            // rather than the stale value in slot 1.
            if (m_siren.GenAbsAccRS(1, (short)iHist, dDamp) < 0)
                return double.NaN;
            double dMax;
            // Reading point 1 right after generation gives the caller the peak value, and its
            // period through dPeriod.
            m_siren.GetAbsAccRSPoint(1, out dPeriod, out dMax);
            return dMax;
        }
        /// <summary>
        /// Generate an Absolute Acceleration Response Spectrum; damping is fixed at 5%
        /// </summary>
        /// <param name="iIndex">Index value to store solution (if > 1, then overwrites existing AbsAccspec @index; should always be = 1)</param>
        /// <param name="iHist">Time history index, (1, 2, 3, ...)</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int GenerateAbsAccRS(int iIndex, int iHist)
        {
            double dDamp = 5.0;
            // Unlike NodeAccRS, this passes iIndex through. Its documentation asks callers to use
            // 1 so that the other readers, which read slot 1, find the result.
            return m_siren.GenAbsAccRS((short)iIndex, (short)iHist, dDamp);
        }
        /// <summary>
        /// Get Absolute Acceleration Response spectrum point at index and period
        /// </summary>
        /// <param name="iIndex">Index at which to store solution; should always be = 1</param>
        /// <param name="dPeriod">Pass an blank period variable to be filled in by function</param>
        /// <param name="dValue">Pass an blank period variable to be filled in by function</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int GetAbsAccRSPoint(int iIndex, ref double dPeriod, ref double dValue)
        {
            // The caller's ref variables are handed over as out parameters, so whatever they held
            // before is overwritten.
            return m_siren.GetAbsAccRSPoint((short)iIndex, out dPeriod, out dValue);
        }
     
        public double GetNLPOAmpFactor()
        {
            double dAmpFactor;
            // The engine's status is ignored, and only the factor written to the out parameter is
            // returned.
            m_siren.CalcNLPOAmpFactor(out dAmpFactor);
            return dAmpFactor;
        }
        /// <summary>
        /// Generate a spectral response based on the given type (ARS (absolute acceleration),
        /// RRV (relative rotational velocity), RRD (relative rotational spectrum), PSV (pseudo spectral velocity),
        /// SD (spectral displacement), SV (spectral velocity?), or SA (spectral acceleration); damping is fixed at 5%
        /// </summary>
        /// <param name="iIndex">Index at which to store solution; should always be = 1</param>
        /// <param name="iHist">Time history index, (1, 2, 3, ...)</param>
        /// <param name="iType">Response spectrum type (0 = ARS, 1 = RRV, 2 = RRD, 3 = PSV?, 4 = SD, 5 = SV?, 6 = SA)</param>
        /// <param name="dPeriod">Pass empty array to be filled with periods</param>
        /// <param name="dValue">Pass empty array to be filled with associated values</param>
        /// <returns>Returns 0, or a negative value if the spectrum could not be generated</returns>
        public double GenericRS(int iIndex, int iHist, int iType, ref double[] dPeriod, ref double[] dValue)
        {
            double dDamp = 5.0;
            // Both arrays are always replaced with new 70-element arrays, so any array the caller
            // passes in is thrown away. Callers get exactly 70 period/value pairs, whatever the
            // engine generated.
            dPeriod = new double[70];
            dValue = new double[70];
            // The spectrum is always stored at slot 1, whatever iIndex the caller gives. Any
            // spectrum already held in slot 1 is overwritten by this call. If generation fails, the
            // arrays are not filled from slot 1.
            if (m_siren.GenGenericRS(1, (short)iHist, (short)iType, dDamp) < 0)
                return -1.0;
            // The point indices sent to the engine run from 0 to 69, zero-based. This differs from
            // the one-based time history and time point indices used elsewhere in this class.
            for (int i = 0; i < 70; i++)
            {
                // Points are read back with the same iType used to generate them, so the read
                // matches the spectrum just built in slot 1.
                m_siren.GetGenericRSPoint((short)i, (short)iType, out  dPeriod[i], out dValue[i]);
            }
            return 0.0;
        }
        /// <summary>
        /// Generate a spectral response based on the given type (ARS (absolute acceleration),
        /// RRV (relative rotational velocity), RRD (relative rotational spectrum), PSV (pseudo spectral velocity),
        /// SD (spectral displacement), SV (spectral velocity?), or SA (spectral acceleration); damping is fixed at 5%
        /// </summary>
        /// <param name="iIndex">Index at which to store solution; should always be = 1</param>
        /// <param name="iHist">Time history index, (1, 2, 3, ...)</param>
        /// <param name="iType">Response spectrum type (0 = ARS, 1 = RRV, 2 = RRD, 3 = PSV?, 4 = SD, 5 = SV?, 6 = SA)</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int GenerateGenericRS(int iIndex, int iHist, int iType)
        {
            double dDamp = 5.0;
            // iIndex and iType are narrowed to short before they cross COM. Any value outside
            // -32768..32767 wraps silently rather than throwing, because the cast is unchecked by
            // default.
            return m_siren.GenGenericRS((short)iIndex, (short)iHist, (short)iType, dDamp);
        }
        /// <summary>
        /// Get Generic Response Spectrum point at index and period
        /// </summary>
        /// <param name="iIndex">Index at which to store solution; should always be = 1</param>
        /// <param name="iType">Response spectrum type (0 = ARS, 1 = RRV, 2 = RRD, 3 = PSV?, 4 = SD, 5 = SV?, 6 = SA)</param>
        /// <param name="dPeriod">Pass an blank period variable to be filled in by function</param>
        /// <param name="dValue">Pass an blank period variable to be filled in by function</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int GetGenericRSPoint(int iIndex, int iType, ref double dPeriod, ref double dValue)
        {
            // iIndex here selects the point to read within the stored spectrum. Other callers in
            // this class send values from 0 to 69.
            return m_siren.GetGenericRSPoint((short)iIndex, (short)iType, out dPeriod, out dValue);
        }
        /// <summary>
        /// Generate a horizontal floor response spectrum at node location on the slab at a given time history; damping is fixed at 5%
        /// </summary>
        /// <param name="iHist">Time history index, (1, 2, 3, ...)</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int GenerateNodeSpecRatio(int iHist)
        {
            double dDamp = 5.0;
            // Slot 1 is hard-coded, matching the index that GetNodeSpecRatio and NodeSpecRatio
            // read from.
            return m_siren.GenSpecRatio(1, (short)iHist, dDamp);
        }
        /// <summary>
        /// Get Floor Spectral Ratio at index 1 for a given time history; damping is fixed at 5%
        /// </summary>
        /// <param name="iHist">Time history index, (1, 2, 3, ...)</param>
        /// <param name="dPeriod">Overwritten locally; the period is not returned to the caller</param>
        /// <returns>Returns spectral ratio at index 1, or NaN if it could not be generated</returns>
        public double NodeSpecRatio(int iHist, double dPeriod)
        {
            double dDamp = 5.0;
            // This regenerates slot 1 on every call, so any spectral ratio produced earlier by
            // GenerateNodeSpecRatio is replaced. A failed generation returns NaN.
            if (m_siren.GenSpecRatio(1, (short)iHist, dDamp) < 0)
                return double.NaN;
            double dMax;
            // dPeriod is a by-value parameter, so the period written here stays inside this
            // method.
            m_siren.GetNodePeriodSR(1, out dPeriod, out dMax);
            return dMax;
        }
        /// <summary>
        /// Get Floor Spectral Ratio at a given index and time history; damping is fixed at 5%
        /// </summary>
        /// <param name="iIndex">Index to retrieve; should always be = 1</param>
        /// <param name="dPeriod">Pass an blank period variable to be filled in by function</param>
        /// <param name="dValue">Pass an blank value variable to be filled in by function</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int GetNodeSpecRatio(int iIndex, ref double dPeriod, ref double dValue)
        {
            // The caller's ref values are overwritten by the engine's out values.
            return m_siren.GetNodePeriodSR((short)iIndex, out dPeriod, out dValue);
        }
        /// <summary>
        /// Get maximum stress from all given time histories for the given VHA element
        /// </summary>
        /// <param name="iElem">VHA element number, NOT element ID</param>
        /// <param name="dTime">Pass empty time variable to be filled by the function</param>
        /// <param name="dStress">Pass empty stress variable to be filled by the function</param>
        /// <param name="dLevel">Pass empty level variable to be filled by the function</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int MaxEleStress(int iElem, ref double dTime, ref double dStress, ref double dLevel)
        {
            // The element number is narrowed to short before the call. The three ref values are
            // filled through out parameters.
            return m_siren.GetMaxEleStress((short)iElem, out dTime, out dStress, out dLevel);
        }
        /// <summary>
        /// Get maximum strain from all given time histories for the given VHA element
        /// </summary>
        /// <param name="iElem">VHA element number, NOT element ID</param>
        /// <param name="dTime">Pass empty time variable to be filled by the function</param>
        /// <param name="dStrain">Pass empty stress variable to be filled by the function</param>
        /// <param name="dLevel">Pass empty level variable to be filled by the function</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int MaxEleStrain(int iElem, ref double dTime, ref double dStrain, ref double dLevel)
        {
            return m_siren.GetMaxEleStrain((short)iElem, out dTime, out dStrain, out dLevel);
        }
        /// <summary>
        /// Get stress at a given time point for the given VHA element
        /// </summary>
        /// <param name="iElement">VHA element number, NOT element ID</param>
        /// <param name="iTimePoint">Data index (1, 2, 3 ...)</param>
        /// <param name="dStress">Pass empty stress variable to be filled by the function</param>
        /// <returns>Return stress value at time point</returns>
        public double StressatTimePoint(int iElement, int iTimePoint, ref double dStress)
        {
            // The element number and the time point are both narrowed to short. A result index
            // above 32767 therefore wraps, even though the node accessors below accept the time
            // point as a full int.
            return m_siren.GetEleTimeStress((short)iElement, (short)iTimePoint, out dStress);
        }
        /// <summary>
        /// Get strain at a given time point for the given VHA element
        /// </summary>
        /// <param name="iElement">VHA element number, NOT element ID</param>
        /// <param name="iTimePoint">Data index (1, 2, 3 ...)</param>
        /// <param name="dStrain">Pass empty strain variable to be filled by the function</param>
        /// <returns>Return strain value at time point</returns>
        public double StrainatTimePoint(int iElement, int iTimePoint, ref double dStrain)
        {
            // The same short narrowing as StressatTimePoint applies to both arguments.
            return m_siren.GetEleTimeStrain((short)iElement, (short)iTimePoint, out dStrain);
        }
        /// <summary>
        /// Get nodal relative displacement at the specified time point
        /// </summary>
        /// <param name="iNode">Siren user (not ID!) defined node number in Siren model</param>
        /// <param name="iTimePt">Data index (1, 2, 3 ...)</param>
        /// <returns>Return nodal relative displacement value at time point, or NaN if the lookup fails</returns>
        public double NodeRelDisp(int iNode, int iTimePt)
        {
            double dDisp = 0.0;
            // Only the node number is narrowed to short; iTimePt goes through as an int. A failed
            // lookup returns NaN.
            if (m_siren.GetNodeTimeRDisp((short)iNode, iTimePt, out dDisp) < 0)
                return double.NaN;
            return dDisp;
        }
     

        /// <summary>
        /// Get maximum relative displacement, from all time histories, for the given Siren node
        /// </summary>
        /// <param name="iNode">Siren user (not ID!) defined node number in Siren model</param>
        /// <param name="dTime">Pass empty Time variable to be filled in by function</param>
        /// <param name="dDisp">Pass empty Displacement variable to be filled in by function</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int GetMaxNodalRelDisp(int iNode, ref double dTime, ref double dDisp)
        {
            // The node number is narrowed to short. Time and displacement come back through the
            // caller's ref variables.
            return m_siren.GetMaxNodeRDisp((short)iNode, out dTime, out dDisp);
        }
        /// <summary>
        /// Get nodal displacement at the specified time point
        /// </summary>
        /// <param name="iNode">Siren user (not ID!) defined node number in Siren model</param>
        /// <param name="iTimePt">Data index (1, 2, 3 ...)</param>
        /// <returns>Return nodal displacement value at time point, or NaN if the lookup fails</returns>
        public double NodeDisp(int iNode, int iTimePt)
        {
            double dDisp = 0.0;
            // A failed lookup returns NaN, which can't be taken for a real zero displacement.
            if (m_siren.GetNodeTimeDisp((short)iNode, iTimePt, out dDisp) < 0)
                return double.NaN;
            return dDisp;
        }
        /// <summary>
        /// Get maximum displacement, from all time histories, for the given Siren node
        /// </summary>
        /// <param name="iNode">Siren user (not ID!) defined node number in Siren model</param>
        /// <param name="dTime">Pass empty Time variable to be filled in by function</param>
        /// <param name="dDisp">Pass empty Displacement variable to be filled in by function</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int GetMaxNodalDisp(int iNode, ref double dTime, ref double dDisp)
        {
            return m_siren.GetMaxNodeDisp((short)iNode, out dTime, out dDisp);
        }
        /// <summary>
        /// Get nodal acceleration at the specified time point
        /// </summary>
        /// <param name="iNode">Siren user (not ID!) defined node number in Siren model</param>
        /// <param name="iTimePt">Data index (1, 2, 3 ...)</param>
        /// <returns>Return nodal acceleration value at time point, or NaN if the lookup fails</returns>
        public double NodeAcceleration(int iNode, int iTimePt)
        {
            double dAccel = 0.0;
            // A failed read returns NaN rather than an acceleration of 0.0.
            if (m_siren.GetNodeTimeAcc((short)iNode, iTimePt, out dAccel) < 0)
                return double.NaN;
            return dAccel;
        }
        /// <summary>
        /// Get maximum acceleration, from all time histories, for the given Siren node
        /// </summary>
        /// <param name="iNode">Siren user (not ID!) defined node number in Siren model</param>
        /// <param name="dTime">Pass empty Time variable to be filled in by function</param>
        /// <param name="dAccel">Pass empty Acceleration variable to be filled in by function</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int GetMaxNodalAccel(int iNode, ref double dTime, ref double dAccel)
        {
            return m_siren.GetMaxNodeAcc((short)iNode, out dTime, out dAccel);
        }
        /// <summary>
        /// Get nodal velocity at the specified time point
        /// </summary>
        /// <param name="iNode">Siren user (not ID!) defined node number in Siren model</param>
        /// <param name="iTimePt">Data index (1, 2, 3 ...)</param>
        /// <returns>Return nodal velocity value at time point, or NaN if the lookup fails</returns>
        public double NodeVelocity(int iNode, int iTimePt)
        {
            double dVel = 0.0;
            // A failed read returns NaN rather than a velocity of 0.0.
            if (m_siren.GetNodeTimeVel((short)iNode, iTimePt, out dVel) < 0)
                return double.NaN;
            return dVel;
        }
        /// <summary>
        /// Get maximum velocity, from all time histories, for the given Siren node
        /// </summary>
        /// <param name="iNode">Siren user (not ID!) defined node number in Siren model</param>
        /// <param name="dTime">Pass empty Time variable to be filled in by function</param>
        /// <param name="dVel">Pass empty Velocity variable to be filled in by function</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int GetMaxNodalVelocity(int iNode, ref double dTime, ref double dVel)
        {
            return m_siren.GetMaxNodeVel((short)iNode, out dTime, out dVel);
        }
        
        /// <summary>
        /// Read a text file (with extension .¼) and add to the list of time histories
        /// </summary>
        /// <param name="path">Full path to file</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int ReadTextFile(string path)
        {
            // The path is handed to the engine as is.
            return m_siren.ReadTextFile(path);
        }
        /// <summary>
        /// Read CSV time history file and add to the list of time histories
        /// </summary>
        /// <param name="path">Full path to file</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int ReadCSVTimeHist(string path)
        {
            // The path is handed to the engine as is.
            return m_siren.AddCSVTimeHist(path);
        }
        

        /// <summary>
        /// Export analysis results to CSV file
        /// </summary>
        /// <param name="sPath">Location of file to export</param>
        /// <param name="iType">Analysis result type to export, see siren.idl for complete list</param>
        /// <param name="iIndex">Node number to export</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int ExportCSV(string sPath, int iType, int iIndex)
        {
            // iIndex is passed through as a short, which limits it to 32767 before wrapping.
            return m_siren.ExportCSV(sPath, (short)iType, (short)iIndex);
        }
        /// <summary>
        /// Export raw data non-dimensionalized spectral ratio data to file
        /// </summary>
        /// <param name="sPath">Location of file to export</param>
        /// <param name="iNode">Node number to export</param>
        /// <param name="iTimeHist">Time history to export</param>
        /// <param name="dDamp">Damping factor to use (typically .05, 0.05 for 5%)</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int ExportCSVSpectralRatio(string sPath, int iNode, int iTimeHist, double dDamp)
        {
            // dDamp goes through unchanged. It is not scaled to the 5.0 form used by the spectrum
            // generators in this class.
            return m_siren.ExportCSVSpecRatio(sPath, (short)iNode, (short)iTimeHist, dDamp);
        }
        /// <summary>
        /// Export raw data dimensionalized response spectrum data to file
        /// </summary>
        /// <param name="sPath">Location of file to export</param>
        /// <param name="iNode">Node number to export</param>
        /// <param name="iTimeHist">Time history to export</param>
        /// <param name="iType">Response spectrum type (0 = ARS, 1 = RRV, 2 = RRD, 3 = PSV?, 4 = SD, 5 = SV?, 6 = SA)</param>
        /// <param name="dDamp">Damping factor to use (typically .05, 0.05 for 5%)</param>
        /// <returns>Return 0 for success, negative value indicates failure</returns>
        public int ExportCSVResponseSpec(string sPath, int iNode, int iTimeHist, int iType, double dDamp)
        {
            // All three integer arguments are narrowed to short. dDamp is passed through
            // unchanged.
            return m_siren.ExportCSVResponseSpec(sPath, (short)iNode, (short)iTimeHist, (short)iType, dDamp);
        }
        #endregion
    }
}
