/*
 * Keeps one static current date and computes dates relative to it, using System.DateTime for
 * calendar rollover. SetDateToday must be called before AdvanceDay or the random-date helpers,
 * because they all read the fields of today.
 */
using UnityEngine;
using System;


public class StoreDate
{
    public int day;
    public int month;
    public int year;
    static StoreDate today;
    public StoreDate(int day, int month, int year)
    {
        this.day = day;
        this.month = month;
        this.year = year;
    }
    public static StoreDate GetDateToday()
    {
        return today;
    }
       public static void SetDateToday(StoreDate storeDate)
    {
        today = storeDate;
    }
    /// <summary>
    /// Changes the shared today object in place, so any reference already returned by GetDateToday
    /// sees the new date. DateTime handles month and year rollover and leap years.
    /// </summary>
    public static void AdvanceDay()
    {
        
        DateTime dateTime = new DateTime(today.year, today.month, today.day);
        dateTime = dateTime.AddDays(1);

        today.day = dateTime.Day;
        today.month = dateTime.Month;
        today.year = dateTime.Year;
    }
    /// <summary>
    /// Returns a new object and leaves today untouched. The offset comes from RNG.GetRandomInt with
    /// the given bounds.
    /// </summary>
    public static StoreDate GetRandomDateInFuture(int minDays, int maxDays) 
    {
        DateTime dateTime = new DateTime(today.year, today.month, today.day);
        int randomDays = RNG.GetRandomInt(minDays, maxDays);
        DateTime futureDate = dateTime.AddDays(randomDays);

        return new StoreDate(futureDate.Day, futureDate.Month, futureDate.Year);
    }

    /// <summary>
    /// Works like the future variant but subtracts the random offset.
    /// </summary>
    public static StoreDate GetRandomDateInPast(int minDays, int maxDays) 
    {
        DateTime dateTime = new DateTime(today.year, today.month, today.day);
        int randomDays = RNG.GetRandomInt(minDays, maxDays);
        DateTime pastDate = dateTime.AddDays(-randomDays);

        return new StoreDate(pastDate.Day, pastDate.Month, pastDate.Year);
    }
}
