using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Unity.IL2CPP.CompilerServices;

/// <summary>
/// Queue of planned computer moves for the Car on the same GameObject; each new point starts where
/// the previous one ends.
/// </summary>
[Serializable]
[ExecuteInEditMode]
[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[Il2CppSetOption(Option.DivideByZeroChecks, false)]
public class AIWaypoints : MonoBehaviour
{

    public List<CarWayPoint> Waypoints = new List<CarWayPoint>();
    
    public int MoveOrder;
    public bool ShootAuto = true;

    private bool visibility = false;
    // Внутренняя переменная Car для внутренних кэшей
    private Car car;

    public void SetVisibility(bool newVisibility, bool editted)
    {
        if (newVisibility)
        {
            // Show and Hide both clear every board field first, so switching visibility also wipes
            // any other highlights.
            Show(editted);
        }
        else
        {
            Hide();
        }
    }

    // Показать точки пути ИИ 
    public void Show(bool editted)
    {
        // Проверка на сцене ли переменные
        CheckEdit();

        // Проверка кэша
        CheckCar();

        // Очистка доски и рисовка только путей
        car.board.ClearFields(true, true, true, true, true, true);

        // Перебор и детальное рисование
        foreach (var cwp in Waypoints)
        {
            cwp.Show();
        }

        // Перерисовка запрошенных полей - все запрошенные поля
        if (editted)
        {
            BoardPosition from;
            BoardPosition to;

            // Проверка последней точки
            if (Waypoints.Count > 0)
            {
                // Получить до и от 
                var last = Waypoints[Waypoints.Count - 1];
                // Highlighting continues from the end of the planned path, or from the car's own
                // last move when the queue is empty.
                from = last.From;
                to = last.To;
            }
            else
            {
                from = car.lastBoardPosition;
                to = car.boardPosition;
            }



            // Выделить проход
            car.board.DrawMovePosibilities(car, from, to);
        }

        visibility = true;
    }

    // Скрыть точки пути ИИ - попутно очистить доску - все поля
    public void Hide()
    {

        // Проверка на сцене ли переменные
        CheckEdit();

        // Проверка кэша
        CheckCar();

        // Очистка доски
        car.board.ClearFields(true, true, true, true, true, true);

        // Перебор и скрытие
        foreach (var cwp in Waypoints)
        {
            cwp.Hide();
        }

        visibility = false;
    }

    // Переключить видимость
    public void ToggleVisibility(bool editted)
    {
        SetVisibility(!visibility, editted);
    }


    // Добавить новый путь
    public void Add(CarWayPoint newCarWayPoint)
    {
        // Добавление точки пути в переменную
        Waypoints.Add(newCarWayPoint);

        // Обновить визуал
        UpdateVisibility();
    }

    // Добавить новый путь
    public void Add(Field newCarWayPointField)
    {
        // Проверка кэша
        CheckCar();

        // Определить начальные координаты отсчета


        BoardPosition start;
        // Проверка последней точки
        if (Waypoints.Count > 0)
        {
            // Получить до
            start = Waypoints[Waypoints.Count - 1].To;
        }
        else
        {
            // An empty queue starts the first point at the car's current board position.
            start = car.boardPosition;
        }



        // Создать точку на основе координат движения и переданного поля
        var createWaypoint = new CarWayPoint(this.car.board, start, newCarWayPointField.Id);

        // Goes through Add(CarWayPoint) so the board redraws right away.
        Add(createWaypoint);
    }

    // Удалить путь
    public void RemoveLast()
    {
        // Проверка последней точки
        if (Waypoints.Count > 0)
        {
            // Удаление последнего визуала
            Waypoints[Waypoints.Count - 1].OnRemove();

            // Удаление из переменной
            Waypoints.RemoveAt(Waypoints.Count - 1);
        }

        // Обновить визуал
        UpdateVisibility();
    }

    // Очистка всех точек
    public void Clear()
    {
        // Удалить все
        foreach (var cwp in Waypoints)
        {
            // Удаление визуала
            cwp.OnRemove();
        }


        // Удаление из листа
        Waypoints.Clear();

        // Обновить визуал
        UpdateVisibility();
    }

    // Проверить кэш
    private void CheckCar()
    {
        if (car == null)
        {
            // Если нет точки для описания, то получить точку
            car = GetComponent<Car>();
        }
    }

    // Проверить кэш на пустоту
    private void CheckEdit()
    {
    }

    // Обновить видимость (Если видно, то обновить)
    public void UpdateVisibility()
    {
        if (visibility)
        {
            // A redraw while visible always passes editted as true, so the move options from the
            // path end are highlighted again.
            Show(true);
        }
        else
        {
            Hide();
        }
    }

    // Вызывается при старте скрипта
    private void Awake()
    {
        // Проверка  на пустоту
        CheckEdit();

        // Проверка кэша
        CheckCar();
    }

    private void Start()
    {
        // Проверка  на пустоту
        CheckEdit();

        // Проверка кэша
        CheckCar();
    }

    // Сделать сцену грязной
    private void MakeSceneDirty()
    {
    }

    /// <summary>
    /// Despite the name this removes and returns the first point; returns null when the queue is
    /// empty. The board is not redrawn here.
    /// </summary>
    public CarWayPoint PeekFirst()
    {
        if (Waypoints.Count == 0)
        {
            return null;
        }

        var curWayPoint = Waypoints[0];

        Waypoints.RemoveAt(0);

        return curWayPoint;
    }

}
