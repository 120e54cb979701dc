using System;
using UnityEngine;

public class RoomGenerator : MonoBehaviour
{
    System.Random rng;          // "Random Number Genreator" variable
    string sign;                // math sign to be applied
    int a, b, c;                // number 1, 2, 3
    int s;                      // always the right solution (since it's a room)
    float d1, d2;               // for wrong answers

    Difficulty hardness;        // difficulty level
    

    // Constructor based on set difficulty
    public RoomData GenerateRoom(ProblemInput data, Difficulty selected_diff)
    {
        string problem = string.Empty;       // resulting problem given the generated inputs
        int ans_place = 0;          // where the right solution should be placed
        string[] anss = new string[3];       // solutions to be shown in game (right and wrong)
        int time = 15;               // standard time for each problem

        hardness = selected_diff;     // set global difficulty level

        // diff is capped at 50, matching the sqrt(50) scale in SqrtRng.
        int diff = data.diff <= 50 ? data.diff : 50;       // reset difficulty level ... not really needed but it is an extra security

        Operators[] ops = data.ops;  // operators that can be used in the problem

        // check for multiply or divide operations to lower diff below 30
        foreach(Operators op in ops)
        {
            // Multiply and divide cap diff at 30 to keep products and quotients small, and at 26 on
            // EASY, where a higher diff lifts the lowest draw above the factors' window.
            if (op == Operators.MULTI || op == Operators.DIVS)
            {
                int cap = hardness == Difficulty.EASY ? 26 : 30;
                if (diff > cap)
                    diff = cap;
                break;
            }
        }

        int n_ops = data.n_ops;           // number of operators that can be used
        
        string time_str = DateTime.Now.ToString();
        // Clock-text seed: rooms generated within the same second repeat.
        rng = new System.Random(time_str.GetHashCode());    // random number generator based on current time

        // THIS IS WHERE ALL RANDOM STUFF HAPPENS
        int rng_value = rng.Next(0, n_ops);                 // which operation should be applied
        // 0 hides c, 1 hides b, 2 hides a; diff below 3 always hides c.
        int ans_place_rng = QuestionPlacer(diff);         // random gen value of where the answer is placed

        // based on operation (math operation, definitely not a surgical operation :)), different calculations are applied
        switch (ops[rng_value])
        {
            case Operators.SUM:

                sign = " + ";    // set math sign

                // Draws c and b and takes a = c - b, retrying until a is non-negative; a value
                // shows left of the sign.
                do // this series of actions needs to be repeated until a=c-b is a positive value, so the do-while loop
                {
                    c = SqrtRng(diff, hardness, 100);             // result will be somewhere <0,100> with sqrt-weighted randomization
                    b = SqrtRng(diff, hardness, 100);             // hardness increases the mean of the weighted randomization, thus giving the desired effect
                    a = c - b;
                } while (a < 0);
                break;

            case Operators.DIFF:
                
                sign = " - ";
                // Difficulty enters only through the ceiling, e.g. MEDIUM gives 50 * 2 = 100.
                c = SqrtRng(diff, Difficulty.EASY, 50 * (1 + (int)hardness));        // hardness*50 will be the given randomization for this operation
                b = SqrtRng(diff, Difficulty.EASY, 50 * (1 + (int)hardness));
                // a = c + b, so a - b = c and no operand is negative.
                a = c + b;
                break;

            case Operators.MULTI:

                sign = " x ";
                do
                {
                    a = SqrtRng(diff, Difficulty.EASY, 100);
                    b = SqrtRng(diff, Difficulty.EASY, 100);
                    if (ans_place_rng == 2 && b == 0)       // if the answer is in "? = c" form, then "? * b" can't produce constant = c stuff
                        b++;
                    else if (ans_place_rng == 1 && a == 0)  // if the answer is in "? * b" form, then "a * ? " can't produce constant = c stuff
                        a++;
                    c = a * b;
                } while (a < 5 * (int)hardness || a > 5 * (1 + (int)hardness) || b < 5 * (int)hardness || b > 5 * (1 + (int)hardness));   // keeps both factors within the range given by hardness
                break;

            case Operators.DIVS:

                sign = " : ";
                do
                {
                    do
                    {
                        c = SqrtRng(diff, Difficulty.EASY, 100);
                        b = SqrtRng(diff, Difficulty.EASY, 100);

                        // Zeros are raised to 1 so the divisor is never 0.
                        if (b == 0)                                             // repeat until neither b nor c is 0
                            b++;
                        if (c == 0)
                            c++;

                    } while (c + b > 10 * (1 + (int)hardness));                     // c+b defines operation levels

                    // Built as a product so the division always comes out whole: with c = 3, b = 4
                    // you get 12 : 4 = 3.
                    a = c * b;
                    // After the swap, c is no longer a / b; the problem text uses a, b and c
                    // directly.
                    if (a < b)      // in any case, a needs to be the big value, b the small one
                    {
                        int swap = a;
                        a = b;
                        b = swap;
                    }
                } while (a > 50 * (1 + (int)hardness));                             // big value a dictates the hardness

                break;

            default:

                break;
        }

        // insert the placeholder "?" into the problem, where the unknown value should be
        switch (ans_place_rng)
        {
            case 0: // "a (sign) b = ?"

                problem = a.ToString() + sign + b.ToString() + " = ?";
                s = c;      // and set the solution as c, the remaining value not shown
                break;

            case 1: // "a (sign) ? = c"

                problem = a.ToString() + sign + "? = " + c.ToString();
                s = b;      // and set the solution as b, the remaining value not shown
                break;

            case 2: // "? (sign) b = c"

                problem = "?" + sign + b.ToString() + " = " + c.ToString();
                s = a;      // and set the solution as a, the remaining value not shown
                break;
        }

        // WOOOAAAH, something cool is about to happen here!!!
        // double-normal distribution based answer generator
        d1 = DoubleGaussRng(diff);
        // Each offset is kept at least 0.1 away from 0 and the other offset, so each distractor
        // moves by at least about 10% of s.
        if (Mathf.Abs(d1) < 0.1f)
            d1 += 0.1f;                                                         // prevents having another equal solution
        d2 = DoubleGaussRng(diff);
        if ((Mathf.Abs(d1 - d2) < 0.1f || Mathf.Abs(d2) < 0.1f))                    // prevents having another equal solution
            d1 += 0.2f;
        // then places where the right solution should be
        ans_place = rng.Next(0, 3);                                             // in random of the 3 places
        int ansa, ansb;
        // A distractor is s scaled by (1 + d1); with s = 20 and d1 = -0.3 it is 14.
        ansa = (int)(s + d1 * s);
        if (ansa < 0)                                                           // prevents negative answers (which are invalid in this generator)
            ansa = 0;
        // Casting can land back on s, especially when s is small; the +2 pushes it off s.
        if (Mathf.Abs(ansa - s) < 1)                                            // prevents having the same stuff as a solution ... again
            ansa += 2;

        ansb = (int)(s + d2 * s);
        if (ansb < 0)
            ansb = 0;
        if (Mathf.Abs(ansb - s) < 1)
            ansb += 2;

        // Makes the two distractors differ and keeps ansb off s after the shift.
        if (Mathf.Abs(ansa - ansb) < 1)
        {
            ansb++;
            if (ansb == s)
                ansb++;
        }

        // the rest of the coding above is just to prevent repetition and assure non-negative solutions

        // inserts the solutions in the desired place
        switch (ans_place)
        {
            case 0:
                anss[0] = s.ToString();
                anss[1] = ansa.ToString();
                anss[2] = ansb.ToString();
                break;

            case 1:
                anss[0] = ansa.ToString();
                anss[1] = s.ToString();
                anss[2] = ansb.ToString();
                break;

            case 2:
                anss[0] = ansa.ToString();
                anss[1] = ansb.ToString();
                anss[2] = s.ToString();
                break;
        }

        // creates a "room data" package, with the data described in it and returns it
        RoomData data2ret = new RoomData(data.id, data.name, problem, time.ToString(), ((int)ops[rng_value]).ToString()); 

        for (int i = 0; i < 3; i++)
        {
            // Answer ids are "1".."3"; only the slot at ans_place is flagged correct.
            data2ret.AddAnswer(new Answer((i+1).ToString(), data.id, anss[i], (ans_place == i) ? true : false));
        }

        return data2ret;
    }

    // SIMPLE "SQUIRE-ROOT" RANDOM VALUE GENERATOR
    int SqrtRng(int diff, Difficulty d = Difficulty.EASY, int ceil = 100)
    {
        // Upper mean grows with sqrt(diff): with ceil 100 and diff 50 it is 100, with diff 2 it is
        // 20.
        int upper_avg = Mathf.FloorToInt(ceil / Mathf.Sqrt(50f) * Mathf.Sqrt((float)diff));       // some "magic" number

        float k = 7f / 600;
        float n = -3f / 40;
        // k, n and p set a quadratic lower bound on the mean; the factor is 0 at diff 10 and Max
        // clamps negative results to 0.
        float p = -100f * k - 10 * n;   // because we have 3 unknowns and we have to have 3 equations
        // ceil / 100 is integer division, so any ceil below 100 gives a lower bound of 0.
        int lower_avg = Mathf.Max(0, Mathf.FloorToInt(ceil / 100 * (k * diff * diff + n * diff + p)));

        // The draw window and both clamps are scaled by (1 + d).
        int result = (int)SingleGauss((upper_avg + 1) * (1 + (int)d), lower_avg * (1 + (int)d));     // actual gauss normalized between two extremes

        int max = ceil * (1 + (int)d);     // some other "magic" numbers
        int min = lower_avg*(1 + (int)d);

        // then "clamp" the generated values
        result = (result <= max) ? result : max;      // some other "magic" numbers
        result = (result >= min) ? result : min;

        return result;      // this is the actual random number implementation
    }

    // generates random value using "double normal distribution"
    float DoubleGaussRng(int diff)
    {
        // Offsets lie in [-d, d] with d = 0.04 * diff; diff 25 allows up to ±100% of the solution.
        float d = diff * 0.04f;   // "robustness" of the distribution - change this to make answers closer
        float x, y;                     // x is the return value, y is where we are relative to the vetical axis
        float norm = 0f;

        // Called only to fill norm; its return value is discarded.
        DoubleGauss(1f - d, 0f, out norm);   // we need to calc normalization value

        // generates a random number (x) using this distribution (combo of two normal ones); if y <= distribution(x) return x
        do
        {
            x = (float)rng.NextDouble() * 2 * d - d;        // x = <-d, d>
            y = (float)rng.NextDouble() * norm;             // y = <0, norm>
        } while (y > DoubleGauss(d, x, out norm));

        return x;
    }


    // "double normal" distribution ... its some math ...
    float DoubleGauss(float d, float x, out float norm)
    {
        norm = (0.5f) / (0.3f * Mathf.Sqrt(6.28f));
        // Density is zero at x = 0, so exactly 0 is never accepted.
        if (x == 0)
            return 0;

        return norm * (Mathf.Exp(-0.5f * (x - 0.5f + d) * (x - 0.5f + d) / 0.3f / 0.3f) + Mathf.Exp(-0.5f * (x + 0.5f - d) * (x + 0.5f - d) / 0.3f / 0.3f));
    }

    // "normal" distribution ... its some math ...
    double SingleGauss(int diff, int min = 0)
    {
        float x = 0, y;     // x is the return value, y is where we are relative to the vetical axis
        do
        {
            x = (float)rng.NextDouble() * diff;             // x = <0, diff>

            // Bounds the uniform y for the rejection test against the bell curve below.
            float norm = 1.0f / (Mathf.Sqrt(3.1415927f) * 0.5f / 2 * diff);       // this one is the norm of the gauss function      
            y = (float)rng.NextDouble() * norm;             // y = <0, norm>

        } while (y > Mathf.Exp(-(x - 0.5f * (diff + min)) * (x - 0.5f * (diff+min)) / (0.5f * (diff+min) / 2 * 0.5f * (diff + min) / 2)));     // if y <= distribution(x) return x

        return x;
    }

    // this function determines where is the unknown value
    // more difficult for higher diff levels
    int QuestionPlacer(int diff)
    {
        // Easy levels always ask for the result c.
        if (diff < 3)
            return 0;  // as a legacy move, since it is based on gauss, and that is something that can't be crafted for first levels
        else
            return rng.Next(0, 3);
    }
}
