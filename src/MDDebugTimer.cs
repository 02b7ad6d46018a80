using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stopwatch for timing code on Time.realtimeSinceStartup, so it keeps counting while time scale is
/// 0 or the game is paused.
/// </summary>
public class MDDebugTimer
{
    private string name = string.Empty; // Имя таймера

    private float lastTime = 0; // Последнее время работы системы
    private float allTime = 0; // Актуальное время таймера

    private float startTime = 0;
    private float stopTime = 0;
    private bool started = false;


    /// <summary>
    /// Конструктор таймера
    /// </summary>
    /// <param name="name">Имя таймера</param>
    /// <returns>Объект таймера</returns>
    public MDDebugTimer(string name = "")
    {
        this.Name = name;
        lastTime = 0;
        allTime = 0;

        startTime = 0;
        stopTime = 0;
        started = false;
    }



    /// <summary>
    /// Последнее время работы таймера
    /// </summary>
    public float LastTime
    {
        get { return lastTime; }
    }

    /// <summary>
    /// Актуальное время работы таймера
    /// </summary>
    public float AllTime
    {
        get { return allTime; }
    }

    /// <summary>
    /// Имя таймера
    /// </summary>
    public string Name { get { return name; } set { this.name = value; } }

    /// <summary>
    /// Запуск таймера
    /// </summary>
    public void Start()
    {
        // A second Start is only logged and still restarts the interval, so time since the first
        // Start is lost.
        if (started)
            Debug.LogError(string.Format("Timer : {0} Start() is started", Name));

        started = true;
        startTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Остановка таймера
    /// </summary>
    public void Stop()
    {
        // Stop without Start still runs and adds the time since the last startTime (0 after
        // construction) to allTime.
        if (!started)
            Debug.LogError(string.Format("Timer : {0} Stop() is !started", Name));

        stopTime = Time.realtimeSinceStartup;
        lastTime = stopTime - startTime;
        // AllTime sums every Start/Stop interval; for example intervals of 0.25 s and 0.5 s give
        // LastTime 0.5 and AllTime 0.75.
        allTime += lastTime;
        started = false;
    }

    /// <summary>
    /// Сбрасывает таймер
    /// </summary>
    public void Reset()
    {
        // startTime and stopTime are kept; they only matter once Start sets them again.
        started = false;
        lastTime = 0;
        allTime = 0;

    }

    /// <summary>
    /// Представляет объект в читаемом формате
    /// </summary>
    /// <returns>Читаемый объект</returns>
    public override string ToString()
    {
        return string.Format("Timer: {0} => AllTime: {1} s.; LastTime: {2} s.", this.Name, this.allTime.ToString("F4"), this.lastTime.ToString("F4"));
    }

    /// <summary>
    /// Выводит все время и имя
    /// </summary>
    /// <param name="format">Формат всех чисел в таймере</param>
    /// <returns></returns>
    public string ToStringAll(string format = "F4")
    {
        return string.Format("Timer: {0} => AllTime: {1} s.", this.Name, this.allTime.ToString(format));
    }

    /// <summary>
    /// Выводит последнее время и имя
    /// </summary>
    /// <param name="format">Формат всех чисел в таймере</param>
    /// <returns></returns>
    public string ToStringLast(string format = "F4")
    {
        return string.Format("Timer: {0} => LastTime: {1} s.", this.Name, this.lastTime.ToString(format));
    }

}
