/*
 * Wraps a COM compass component and turns its raw bearings into a steadied heading. LoadComObject
 * registers the DLL and creates the COM object, Init opens and starts it, the degree getter reads
 * it, and Dispose stops it and drops it, so calls must follow that order. The getter keeps the
 * last 12 readings in a ring buffer and finds the largest cluster of close values in a sorted
 * copy, wrapping across 0/360. It moves the reported heading only when that cluster is large and
 * at least 4° away from the last reported value.
 */
using System;
using System.Linq;
using Microsoft.Phone.InteropServices;
using System.Runtime.InteropServices;
using ScanSearchWP7.Utils;

namespace ScanSearchWP7.Sensors
{
    public class Compass
    {
        const string AppGUID = "11b59114-2f08-4ebd-a223-c8ca7bb8cf8c";
        ICompass compass;
        CoCompass comObject;
        public void LoadComObject()
        {
            // Each step catches and logs its own failure and carries on. A failed step can leave
            // compass null, after which Init only logs an exception and degree returns -1.
            try
            {
                string dllname = "cocompass.dll";
                Guid dllGuid = new Guid("FD4CFCB5-EEF7-4bd6-9A22-D80CF7A94555");
                ComBridge.RegisterComDll(dllname, dllGuid);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Loading Compass COM: ComBridge.RegisterComDll failed\r\n" + e.Message);
            }
            try
            {
                comObject = new CoCompass();
            }
            catch (Exception e)
            {
                Debug.WriteLine("Loading Compass COM: new CTestComObject() failed\r\n" + e.Message);
            }
            try
            {
                compass = (ICompass)comObject; //Conversion
            }
            catch (Exception e)
            {
                Debug.WriteLine("Loading Compass COM: typecast failed\r\n" + e.Message);
            }
        }

        public void Init()
        {
            try
            {
                compass.Open();
                compass.Start();
                uint tFilter;
                uint version = 0;
                compass.SetTremblingFilterDegree(5);
                compass.GetTremblingFilterDegree(out tFilter);
                Debug.WriteLine("Compass: version={0}, filter_degree={1}", version, tFilter);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Failed to initialize compass object : {0}", e.Message);
            }
        }

        public void Dispose()
        {
            try
            {
                if (compass != null)
                {
                    compass.Stop();
                    Debug.WriteLine("Stopping compass instance..");
                }
            }
            catch(Exception e)
            {
                  Debug.WriteLine("Failed to dispose compass object : {0}", e.Message);
            }
            // The reference is cleared even when Stop throws, so degree returns -1 until
            // LoadComObject runs again.
            compass = null;
        }
        public int confidenceLevel { get { return _confidenceLevel; } }
        const int COMPASS_HISTORY_COUNT = 12;
        const int COMPASS_STEADY_THRESHOLD = 7;
        private int _confidenceLevel = 2;
        /// <summary>
        /// The history starts as all zeros, so a cluster at 0 dominates at first. After a first
        /// reading of 90 it holds eleven 0s and one 90, and the getter still returns 0. Only the
        /// eighth reading of 90 leaves eight 90s against four 0s, and the heading then becomes 90.
        /// </summary>
        uint[] degreeHistory = new uint[COMPASS_HISTORY_COUNT];
        uint[] degreeTemp = new uint[COMPASS_HISTORY_COUNT];
        int degreeHistoryPos = 0;
        uint previousDegree = 0;
        public double _degree = 0;

        /// <summary>
        /// This class will debounce the real values and only provides ones near to pure numbers to prevent from unnecessary changing of values.
        /// </summary>
        /// <returns>Returns the heading according to the 0-360° range</returns>
        public double degree
        {
            get
            {
                try
                {
                    if (compass == null)
                        return -1;
                    uint degree = 0;
                    uint clientDegree = 0;
                    uint confidence = 0;
                    compass.GetBearing(out clientDegree, out confidence);
                    _confidenceLevel = (int)confidence;
                    //deal with unreliable values
                    if (clientDegree >= 360)
                    {
                        // An out-of-range reading is not stored in the history.
                        return previousDegree;
                    }

                    //stock a certain amount of consecutive acquired headings
                    degreeHistory[degreeHistoryPos++] = clientDegree;
                    if (degreeHistoryPos >= COMPASS_HISTORY_COUNT)
                    {
                        degreeHistoryPos = 0;
                    }
                    // The copy is sorted so that the ring buffer keeps its time order while
                    // clusters become consecutive runs.
                    Array.Copy(degreeHistory, degreeTemp, COMPASS_HISTORY_COUNT);
                    Array.Sort(degreeTemp);
                    //find the most repeatitive angle +-5*(0-359)°
                    int maxCount = 0, maxCountTemp = 1;
                    uint maxAngle = degreeTemp[0], maxAngleTemp = degreeTemp[0];
                    for (int i = 1; i < COMPASS_HISTORY_COUNT; i++)
                    {
                        if (Math.Abs((long)maxAngleTemp - degreeTemp[i]) < 5)
                        {
                            maxCountTemp += 1;
                        }
                        else
                        {
                            if (maxCountTemp > maxCount)
                            {
                                maxCount = maxCountTemp;
                                maxAngle = maxAngleTemp;
                            }
                            maxCountTemp = 1;
                            maxAngleTemp = degreeTemp[i];
                        }
                    }
                    //Taking care of the special case of 359 and 1 
                    for (int i = 0; i < COMPASS_HISTORY_COUNT; i++)
                    {
                        // Extends the last run with the smallest values as if 360 were added. With
                        // sorted readings ending 357, 358, 359 and starting 0, 1, 2, the run at
                        // 357 grows from 3 to 5 by 0 and 1, which are 3 and 4 apart, and stops at
                        // 2, which is 5 apart.
                        if (Math.Abs((long)maxAngleTemp - 360 - degreeTemp[i]) < 5)
                        {
                            maxCountTemp += 1;
                        }
                        else
                            break;
                    }
                    if (maxCountTemp > maxCount)
                    { 
                        degree = maxAngleTemp;
                        maxCount = maxCountTemp;
                    }
                    else
                        degree = maxAngle;
                    //only update if confidence is enough and new value is modified enough to avoid fluctuation around values
                    if (maxCount > COMPASS_STEADY_THRESHOLD && Math.Abs((long)previousDegree - degree) >= 4 && Math.Abs((long)previousDegree - 360 - degree) >= 4 && Math.Abs((long)degree - 360 - previousDegree) >= 4)
                    {
                        // Accepted only when at least 8 of 12 readings agree and the change is at
                        // least 4°; a previous 358 and a new 1, or the other way round, count as 3
                        // apart and are ignored.
                        previousDegree = degree;
                    }
                    return previousDegree;
                }
                catch
                {
                    Debug.WriteLine("Failed to get compass data. Use default value");
                    // Any exception from the COM call or the filtering returns -1, the same value
                    // as when no compass is loaded.
                    return -1;
                }
            }
        }
    }
}
