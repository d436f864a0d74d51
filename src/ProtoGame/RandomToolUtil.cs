/*
 * Random helpers for level generation: drawing indices or keys from weights and boolean masks,
 * percent rolls, bounded integers, and splitting a total across numbered intervals along a power
 * curve. GenerateRepartitionPW and GenerateRepartitionPWInt return dictionaries keyed 1..n whose
 * values add up to the total. ReReparitionInDico reuses the float version to spread a removed
 * entry's value, and RedistriuteProperties adjusts floor properties until a counter is used up.
 * Every draw goes through UnityEngine.Random, so results follow its shared state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class RandomToolUtil {
    public enum Law_Loop { Uniform, Croissant, Decroissant, Exponetielle, Inverse, Logarithme }

    /// <summary>
    /// Spends currentCounter one unit at a time: its sign is passed to each chosen floor with the
    /// ADD operator, and the counter moves one step toward zero per adjusted floor. Floors whose
    /// property equals currentMaxProp are picked in random order, each at most once per level, and
    /// then the level drops by one. Reaching -1 ends the loop and drops any remainder. Only keys 1
    /// to indexSkip-1 are visited, and each of them must exist in the dictionary.
    /// </summary>
    public static void RedistriuteProperties(Floor.Floor_Properties propertiesName, int currentCounter, int currentMaxProp, Dictionary<int, Floor> floorDictionnary, int indexSkip) {
        List<int> indexProperties = new List<int>();

        if (currentCounter != 0) {//Redistribution des props
            int currentSign = Math.Sign(currentCounter);

            while (Math.Abs(currentCounter) > 0) {
                indexProperties.Clear();

                for (int j = 1; j < indexSkip; j++) {
                    if (floorDictionnary[j].GetPropertyIntFloor(propertiesName) == currentMaxProp) {
                        indexProperties.Add(j);
                    }
                }

                while (Math.Abs(currentCounter) > 0 && indexProperties.Count > 0) {
                    int index = indexProperties[UnityEngine.Random.Range(0, indexProperties.Count)];
                    floorDictionnary[index].SetPropertyIntFloor(propertiesName, currentSign, Floor.Operator.ADD);
                    currentCounter -= (currentSign);
                    indexProperties.Remove(index);
                }
                currentMaxProp--;
                if (currentMaxProp == -1) {
                    currentCounter = 0;
                }
            }
        }
    }

    /// <summary>
    /// The cumulative share after step i is p*exp(i*ln(100)/n)/100, which reaches p at i = n. Each
    /// step logs its difference from the previous cumulative value, so p 10 with n 2 gives steps of
    /// 1 and 9.
    /// </summary>
    void GenerateRepartitionEXP(float p, int nbrEtage) {
        List<float> listRepEtage = new List<float>();
        float powerMax = Mathf.Log(100) / nbrEtage;

        float totalRep = 0;
        string res = string.Empty;
        for (int i = 1; i <= nbrEtage; i++) {
            float expo = Mathf.Exp(powerMax * i);
            float repEtage = p * expo / 100 - totalRep;
            totalRep += repEtage;
            res += "etage : " + i + " - diff  : " + repEtage + "\n";
            listRepEtage.Add(repEtage);
        }
        res += "total : " + totalRep + "\n";
        Debug.Log(res);
    }

    public static Dictionary<int, float> GenerateRepartitionPW(float total, int nbrInterval, float power) {
        Logger.DebugLogGeneration(PhaseGeneration.Random, "<<<<<<<[REPARTITION TOTAL - FONCTION PUISSANCE]>>>>>>>");
        Dictionary<int, float> repartition = new Dictionary<int, float>();

        // A negative power becomes its positive reciprocal (-2 gives 0.5) and zero becomes 1, so
        // the curve exponent is always positive.
        if (power < 0) {
            power = -(1 / power);
        } else if (power == 0) {
            power = 1;
        }
        // powerMax is chosen so that (delta * nbrInterval)^power equals 100, which makes the last
        // cumulative value equal total. For example, total 10 over 2 intervals with power 2 gives
        // powerMax 10 and delta 5, cumulative values 2.5 then 10, and entries of 2.5 and 7.5.
        float powerMax = Mathf.Pow(100, 1f / power);//ok
        float delta = powerMax / nbrInterval;

        float totalRep = 0;
        float oldValueInterval = 0;

        Logger.DebugLogGeneration(PhaseGeneration.Random, "Props de repartition => coef power : " + power + ", total : " + totalRep + "\n");

        for (int i = 1; i <= nbrInterval; i++) {
            float exp = Mathf.Pow(delta * i, power);
            float repEtage = total * exp / 100 - totalRep;
            totalRep += repEtage;
            Logger.DebugLogGeneration(PhaseGeneration.Random, "step : " + i + ", value de rep  : " + repEtage + " value augmentation : " + (repEtage - oldValueInterval) + "\n");
            repartition.Add(i, repEtage);
            oldValueInterval = repEtage;
        }
        return repartition;
    }

    /// <summary>
    /// Integer version of GenerateRepartitionPW. When total is at least nbrInterval, each step is
    /// truncated, raised to at least 1 and clipped so the running sum never passes total. Any
    /// shortfall is then handed out one unit at a time to random intervals still below limit, and
    /// is left undistributed once none remain. Total 10 over 2 intervals with power 2 gives steps
    /// of 2 and 8.
    /// </summary>
    public static Dictionary<int, int> GenerateRepartitionPWInt(float total, int nbrInterval, float power, int limit) {
        Logger.DebugLogGeneration(PhaseGeneration.Random, "<<<<<<<[REPARTITION TOTAL - FONCTION PUISSANCE]>>>>>>>");
        Dictionary<int, int> repartition = new Dictionary<int, int>();

        int totalRep = 0;
        if (total >= nbrInterval) {
            if (power < 0) {
                power = -(1 / power);
            } else if (power == 0) {
                power = 1;
            }
            float powerMax = Mathf.Pow(100, 1f / power);//ok
            float delta = powerMax / nbrInterval;


            float oldValueInterval = 0;

            Logger.DebugLogGeneration(PhaseGeneration.Random, "Props de repartition => coef power : " + power + ", total : " + totalRep + "\n");

            for (int i = 1; i <= nbrInterval; i++) {
                float exp = Mathf.Pow(delta * i, power);
                // Subtracting the integer running sum lets the fractions truncated in earlier
                // steps carry into later ones.
                float repEtage = total * exp / 100 - totalRep;

                int currentRepEtage = (int)repEtage;
                if (currentRepEtage == 0) {
                    currentRepEtage++;
                }
                totalRep += currentRepEtage;
                if (totalRep > total) {
                    currentRepEtage -= totalRep - (int)total;
                    if (currentRepEtage < 0) {
                        currentRepEtage = 0;
                    }
                    totalRep = (int)total;
                }
                Logger.DebugLogGeneration(PhaseGeneration.Random, "step : " + i + ", value de rep  : " + repEtage + " value augmentation : " + (repEtage - oldValueInterval) + "\n");
                repartition.Add(i, currentRepEtage);
                oldValueInterval = repEtage;
            }


            if (totalRep < total) {
                int left = (int)total - totalRep;
                List<int> intervalKey = repartition.Where(pair => pair.Value < limit).Select(pair => pair.Key).ToList();
                if (intervalKey.Count > 0) {
                    for (; left > 0 && intervalKey.Count > 0; left--) {

                        int indexOnKeyList = GenBetweenTwoValueIntExclude(0, intervalKey.Count);
                        repartition[intervalKey[indexOnKeyList]]++;
                        if (repartition[intervalKey[indexOnKeyList]] >= limit) {
                            intervalKey.RemoveAt(indexOnKeyList);
                        }
                    }
                }
            }
        } else {
            // With fewer units than intervals, every interval starts at 0 and distinct random
            // intervals get one unit each until total is reached, so 2 units over 5 intervals
            // leave three zeros.
            for (int i = 1; i <= nbrInterval; i++) {
                repartition.Add(i, 0);
            }

            List<int> listKey = repartition.Keys.ToList();
            while (listKey.Count > 0 && totalRep < total) {
                int indexOnKeyList = GenBetweenTwoValueIntExclude(0, listKey.Count);
                repartition[listKey[indexOnKeyList]]++;
                listKey.RemoveAt(indexOnKeyList);
                totalRep++;
            }
        }
        return repartition;
    }

    public static Color GetRandomColor(float alpha = 1) {
        Color newColor = new Color {
            r = UnityEngine.Random.Range(0f, 1f),
            g = UnityEngine.Random.Range(0f, 1f),
            b = UnityEngine.Random.Range(0f, 1f),
            a = alpha
        };
        return newColor;
    }

    /// <summary>
    /// Roulette-wheel draw: a random point in [0, total] is compared with the running sum, and the
    /// first nonzero weight whose running sum reaches that point wins. A total of 0 means the
    /// weights are summed first. Weights 1, 0, 3 with a draw of 2.5 give index 2, and an empty list
    /// returns -1 through the final clamp.
    /// </summary>
    public static int CalculateIndexFromListWeight(List<float> list, float total = 0) {
        int result = 0;
        if (list.Count > 0) {
            if (total == 0) {
                foreach (float r in list) {
                    total += r;
                }
            }
            float randWeight = UnityEngine.Random.Range(0f, total);
            float totalTest = 0;
            foreach (float r in list) {
                totalTest += r;
                if (r == 0 || totalTest < randWeight) {
                    result++;
                } else {
                    break;
                }
            }
        }
        if (result >= list.Count) {
            result = list.Count - 1;
        }
        return result;
    }

    /// <summary>
    /// Picks a random true entry and returns its position, or -1 for an empty list or one with no
    /// true values. For false, true, true with a draw of 1, the loop passes the first true and
    /// returns 2.
    /// </summary>
    public static int CalculateIndexFromListBool(List<bool> list) {
        int result = 0;
        int max, cpt = list.FindAll(delegate (bool b) {
            return b;
        }).Count;
        if (list.Count > 0 && cpt > 0) {

            max = UnityEngine.Random.Range(0, cpt);
            int i = 0;
            foreach (bool b in list) {
                if (b && result < max) {
                    result++;
                } else if (b && result >= max) {
                    break;
                }
                i++;
            }
            result = i;
        } else {
            result = -1;
        }
        return result;
    }

    /// <summary>
    /// Same draw as CalculateIndexFromListBool, taken over the dictionary's enumeration order, but
    /// it returns the chosen key; it returns -1 when there are no keys or no true values.
    /// </summary>
    public static int CalculateKeyFromListBool(Dictionary<int, bool> dico) {
        int result = 0, max, cpt = 0;
        int key = -1;

        if (dico.Keys.Count > 0) {
            foreach (int i in dico.Keys) {
                if (dico[i]) {
                    cpt++;
                }
            }
            if (cpt > 0) {
                max = UnityEngine.Random.Range(0, cpt);
                int j = 0;
                foreach (int i in dico.Keys) {
                    key = i;
                    if (dico[i] && result < max) {
                        result++;
                    } else if (dico[i] && result >= max) {
                        break;
                    }
                    j++;
                }
                result = j;
            }
        }
        return key;
    }

    public static float GenBetweenTwoValue(float p1, float p2) {
        return UnityEngine.Random.Range(p1, p2);
    }

    /// <summary>
    /// Adding 1 makes the integer upper bound inclusive, while GenBetweenTwoValueIntExclude keeps
    /// it exclusive.
    /// </summary>
    public static int GenBetweenTwoValueInt(int p1, int p2) {
        return UnityEngine.Random.Range(p1, p2 + 1);
    }
    public static int GenBetweenTwoValueIntExclude(int p1, int p2) {
        return UnityEngine.Random.Range(p1, p2);
    }


    /// <summary>
    /// donne un boolean en fonction du pourcentage
    /// </summary>
    /// <param name="percentLuck"></param>
    /// <returns></returns>
    public static bool CalculateRandFromPercent(float percentLuck) {
        // A value of 100 or more always succeeds; otherwise 25 succeeds when the float drawn from
        // 0 to 100 is at most 25.
        if (percentLuck < 100) {
            return (percentLuck >= UnityEngine.Random.Range(0f, 100f));
        } else {
            return true;
        }
    }

    /// <summary>
    /// donnant une valeur entre 0 et 100
    /// </summary>
    /// <returns></returns>
    public static int CalculateRandPercent() {
        // Integer Range excludes the upper bound, so the result runs from 0 to 99.
        return UnityEngine.Random.Range(0, 100);
    }

    /// <summary>
    /// Génere un boolean aléatoirement
    /// </summary>
    /// <returns></returns>
    public static bool GenRandBool() {
        // GenBetweenTwoValueInt(0, 1) returns 0 or 1, giving even odds for each outcome.
        return (GenBetweenTwoValueInt(0, 1) == 1);
    }



    /// <summary>
    /// Donne le premier element d'une dictionnary superieur à @percent
    /// </summary>
    /// <param name="dico"></param>
    /// <param name="percent"></param>
    /// <returns></returns>
    public static int GetValueFromPercentInDico(Dictionary<int, float> dico, float percent) {
        // Walks values in enumeration order: with 30, 50, 20 and percent 60, the running sum 80 is
        // the first to exceed 60, giving the second key. If no sum exceeds percent the last key is
        // returned, and an empty dictionary gives -1.
        float calcul = 0;
        int index = -1;
        foreach (int key in dico.Keys) {
            calcul += dico[key];
            if (calcul > percent) {
                return key;
            } else {
                index = key;
            }
        }
        return index;
    }

    /// <summary>
    /// Redistribue la valeur de la clé supprimée sur les autres clés
    /// </summary>
    /// <param name="dico"></param>
    /// <param name="keyToSupress"></param>
    /// <param name="power"></param>
    public static void ReReparitionInDico(ref Dictionary<int, float> dico, int keyToSupress, float power) {
        // The key must exist. Its value is spread over the remaining keys with
        // GenerateRepartitionPW, whose result is indexed 1..n and matched to keys in enumeration
        // order. Removing 50 from 20, 30, 50 with power 1 adds 25 to each remaining key, giving 45
        // and 55.
        float restRepartition = dico[keyToSupress];
        dico.Remove(keyToSupress);
        Dictionary<int, float> result = GenerateRepartitionPW(restRepartition, dico.Count, power);

        int index = 1;
        // Keys are copied to a list so values can be written while looping.
        List<int> keys = dico.Keys.ToList();
        foreach (int i in keys) {
            dico[i] += result[index];
            index++;
        }
    }

    /// <summary>
    /// Retourne un nombra aléatoire entre 0 et maxRandValue en skipant skipIndex
    /// </summary>
    /// <param name="maxRandValue"></param>
    /// <param name="skipIndex"></param>
    /// <returns></returns>
    public static int GetRandIntAndSkipIndex(int maxRandValue, int skipIndex) {
        // With maxRandValue 3 and skipIndex 1 the result is 0 or 2; when no candidate is left,
        // maxRandValue itself is returned.
        List<int> result = new List<int>();
        for (int i = 0; i < maxRandValue; i++) {
            if (i != skipIndex) {
                result.Add(i);
            }
        }
        return result.Count > 0 ? result[UnityEngine.Random.Range(0, result.Count)] : maxRandValue;
    }

    public static void RemoveIndexList<T>(ref List<T> listElement, int nbrAllowElement) {
        // Removes random elements in place until at most nbrAllowElement remain; a negative value
        // empties the list.
        while (listElement.Count > nbrAllowElement) {
            int index = GenBetweenTwoValueIntExclude(0, listElement.Count);
            listElement.RemoveAt(index);
        }
    }
    public static List<int> GetListIndexList(int nbrDeco) {
        List<int> result = new List<int>();
        for (int i = 0; i < nbrDeco; i++) {
            result.Add(i);
        }
        return result;
    }
}
