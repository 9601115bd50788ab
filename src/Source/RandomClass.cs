using System;

namespace Alpha_Feed_Reader.Source
{
    //Класс случайных чисел
    internal static class RandomClass
    {
        //объект вычисления случайных значений
        private static Random mRandom;

        #region Конструктор
        /// <summary>
        /// One shared Random instance, because separate instances created close together can
        /// produce the same sequence.
        /// </summary>
        static RandomClass()
        {
            mRandom = new Random();
        }
        #endregion

        #region Взять случайное значение
        //взять случайное значение до числа
        public static int getNext(int _num)
        {
            // Returns a value from 0 up to _num - 1.
            return mRandom.Next(_num);
        }

        //взять случайное значение без ограничений
        public static int getNext()
        {
            return mRandom.Next();
        }
        #endregion
    }
}
