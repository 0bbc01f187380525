/*
 * Returns a random login result, true in seven of nine cases.
 */
using System;



namespace JallaLin.Model
{

    public class LogUserIn
    {
        public LogUserIn()
        {
          
        }

       
        public bool LogInResult()
        {
            Random rnd = new Random();
            // Next(1, 10) excludes 10, so values 1 to 7 of 1 to 9 give true.
            int randNum = rnd.Next(1, 10);
            if (randNum <= 7)
            {
                return true;
            }
            return false;
        }

    }
}
