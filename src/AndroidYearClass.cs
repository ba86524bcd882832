/*
 * Estimates a device's performance tier as a year class. Unity's SystemInfo gives three readings:
 * core count, CPU clock and RAM. Each reading maps to a year from 2008 to 2014, and the result is
 * the median of the readings that gave a year. GetAndroidYearClass is the only public entry, and
 * each private probe logs its raw reading before classifying it.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AndroidYearClass
{
    /// <summary>
    /// Each member's value is its year, so a cast to int yields the year directly. CLASS_UNKNOWN
    /// marks a probe without a usable reading and is filtered out before the median is taken.
    /// </summary>
    private enum AndroidYearClassType
    {
        CLASS_UNKNOWN = -1,
        CLASS_2008 = 2008,
        CLASS_2009 = 2009,
        CLASS_2010 = 2010,
        CLASS_2011 = 2011,
        CLASS_2012 = 2012,
        CLASS_2013 = 2013,
        CLASS_2014 = 2014,
        CLASS_2015 = 2015,
        CLASS_2016 = 2016,
    }

    public static int GetAndroidYearClass() {
        return CategorizeByYear();
    }

    /// <summary>
    /// Sorting and then indexing Count/2 picks the middle of three years (2010, 2011, 2013 gives
    /// 2011) or the single year. With two years it takes the integer midpoint, so 2010 and 2013
    /// give 2010 + 3/2 = 2011.
    /// </summary>
    private static int CategorizeByYear() {
        List<AndroidYearClassType> componentYears = new List<AndroidYearClassType>();

        AndroidYearClassType numCoresYear = GetNumCoresYear();
        AndroidYearClassType clockSpeedYear = GetClockSpeedYear();
        AndroidYearClassType ramYear = GetRamYear();

        if (numCoresYear != AndroidYearClassType.CLASS_UNKNOWN) {
            componentYears.Add(numCoresYear);
        }
        if (clockSpeedYear != AndroidYearClassType.CLASS_UNKNOWN) {
            componentYears.Add(clockSpeedYear);
        }
        if (ramYear != AndroidYearClassType.CLASS_UNKNOWN) {
            componentYears.Add(ramYear);
        }

        for (int i = 0; i < componentYears.Count; i++ ) {
            Debug.Log("android component year: "+componentYears[i]);
        }

        if( componentYears.Count == 0 ) {
            return -1;
        }

        componentYears.Sort();

        if (componentYears.Count == 2) {
            return (int)componentYears[0] + ((int)componentYears[1] - (int)componentYears[0]) / 2;
        }
        return (int)componentYears[componentYears.Count / 2];
    }

    private static AndroidYearClassType GetNumCoresYear() {
        int numCores = SystemInfo.processorCount;
        Debug.Log("cores count: "+numCores);
        // A zero or negative count is treated as unreadable. Two or three cores map to 2011, and
        // four or more to 2012.
        if (numCores < 1) {
            return AndroidYearClassType.CLASS_UNKNOWN;
        }
        if (numCores == 1) {
            return AndroidYearClassType.CLASS_2008;
        }
        if (numCores <= 3) {
            return AndroidYearClassType.CLASS_2011;
        }
        return AndroidYearClassType.CLASS_2012;
    }

    private static AndroidYearClassType GetClockSpeedYear() {
        int clockSpeedKhz = SystemInfo.processorFrequency;
        Debug.Log("clock speed: "+clockSpeedKhz);
        // This probe has no unknown case, because a zero reading falls into the lowest bucket,
        // 2008. It therefore always adds a year to the list in CategorizeByYear.
        if(clockSpeedKhz <= 528) {
            return AndroidYearClassType.CLASS_2008;
        }
        if(clockSpeedKhz <= 620) {
            return AndroidYearClassType.CLASS_2009;
        }
        if(clockSpeedKhz <= 1020) {
            return AndroidYearClassType.CLASS_2010;
        }
        if(clockSpeedKhz <= 1220) {
            return AndroidYearClassType.CLASS_2011;
        }
        if(clockSpeedKhz <= 1520) {
            return AndroidYearClassType.CLASS_2012;
        }
        if(clockSpeedKhz <= 2020) {
            return AndroidYearClassType.CLASS_2013;
        }
        return AndroidYearClassType.CLASS_2014;
    }

    private static AndroidYearClassType GetRamYear() {
        int ramMb = SystemInfo.systemMemorySize;
        Debug.Log("ram amount: "+ramMb);
        // Non-positive memory is unreadable. Otherwise each threshold is an inclusive upper bound,
        // so 1500 passes 1024, stops at 1536 and gives 2012.
        if (ramMb <= 0) {
            return AndroidYearClassType.CLASS_UNKNOWN;
        }
        if (ramMb <= 192) {
            return AndroidYearClassType.CLASS_2008;
        }
        if (ramMb <= 290) {
            return AndroidYearClassType.CLASS_2009;
        }
        if (ramMb <= 512) {
            return AndroidYearClassType.CLASS_2010;
        }
        if (ramMb <= 1024) {
            return AndroidYearClassType.CLASS_2011;
        }
        if (ramMb <= 1536) {
            return AndroidYearClassType.CLASS_2012;
        }
        if (ramMb <= 2048) {
            return AndroidYearClassType.CLASS_2013;
        }
        return AndroidYearClassType.CLASS_2014;
    }
}
