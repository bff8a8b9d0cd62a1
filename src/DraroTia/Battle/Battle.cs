/*
 * Simulates a battle between a left and a right list of BattleHeroData and writes each step into
 * the BattleReport held in report, which nothing here assigns, so it must be set before RunBattle.
 * RunBattle first applies an inner-power contest or a level suppression that sets the heroes'
 * damageadd. It then keeps pairing the first living hero of each side in a fight of up to 30
 * rounds until one side has no one alive. Within a round HeroAction attacks or fires skills, and
 * skills call back into the public IBattle methods (Hurt, AddBuff, energy changes), each of which
 * changes a hero and reports it. Buffs live in buffmgr and pass from a fallen hero to its
 * successor.
 */
using Game.Config;
using Game.Packet;
using Game.Packet.proto;
using DraroTia.Battle;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Swift.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DraroTia.Battle
{
    /// <summary>
    /// 文件描述: 战斗
    /// </summary>
    
    public class Battle : IBattle
    {
        
        #region 目标参数
        /// <summary>
        /// Order matters: only the first living hero of each list fights at a time, and index 0 of
        /// the left list drives the inner-power lookups and the initial energy.
        /// </summary>
        public List<BattleHeroData> lstLeftHero;
        public List<BattleHeroData> lstRightHero;

        /// <summary>
        /// Passed to report.SetHeroData as each side's NPC flag; the right side defaults to 1 and
        /// the left to 0.
        /// </summary>
        public int r_isNpc = 1;
        public int l_isNpc;
        #endregion

        public BattleReport report;

        /// <summary>
        /// Holds the buffs of both sides; created once per Battle and shared across every fight and
        /// round.
        /// </summary>
        public BuffMgr buffmgr;
        //是否内力对战功能开启
        private bool csNEILIFIGHT;
        public Battle()
        {
            buffmgr = new BuffMgr();
            lstLeftHero = new List<BattleHeroData>();
            lstRightHero = new List<BattleHeroData>();
        }

        /// <summary>
        /// Empties and releases both hero lists; buffmgr and report are left as they are.
        /// </summary>
        public void Destroy()
        {
            lstLeftHero.Clear();
            lstLeftHero = null;
            lstRightHero.Clear();
            lstRightHero = null;
        }


        /// <summary>
        /// Always returns true; the outcome is only recorded through report.SetBattleResult. An
        /// empty right list counts as a win and an empty left list as a loss, before any energy,
        /// power or fight logic runs; otherwise the result after the loop comes from CheckWinner.
        /// </summary>
        public bool RunBattle()
        {
            report.SetHeroData(lstLeftHero, 1, l_isNpc);
            report.SetHeroData(lstRightHero, 2, r_isNpc);

            #region 战斗前检查
            // The right side is checked first, so when both lists are empty the result is WIN.
            if (lstRightHero == null || lstRightHero.Count == 0)
            {
                //没有敌人就直接宣布战斗结果为玩家胜利，不报战报
                report.SetBattleResult((int)EFightStatus.WIN);
                return true;
            }

            if (lstLeftHero == null || lstLeftHero.Count == 0)
            {
                //没有主角就直接宣布战斗结果为玩家失败，不报战报
                report.SetBattleResult((int)EFightStatus.LOSE);
                return true;
            }
            #endregion

            //根据内力决定是否加成
            if(csNEILIFIGHT)
            {
                //内力对决方案
                HeroNeiliFight(lstLeftHero, lstRightHero);
            }
            else
            {
                // Both branches end in NeiliLevelPress, which sets damageadd on both sides unless
                // the looked-up power ids match.
                NeiliLevelPress(lstLeftHero, lstRightHero);
            }

            // The previous heroes carry over between passes so InitHeroBeforeFight can tell
            // whether a side's fighter changed; both start null for the first fight.
            BattleHeroData previousHero_left = null;
            BattleHeroData previousHero_right = null;
            BattleHeroData nextHero_left = null;
            BattleHeroData nextHero_right = null;
            int fightcount = 0;//战斗次数
            int firstActId = (int)EGroupIndex.LEFT;
            //初始化

            AddInitialEnergy(lstLeftHero, lstRightHero);

          
            // Each pass is one fight between the current fighters; it continues while CheckWinner
            // returns 0, that is while both sides still have a living hero.
            while (CheckWinner(lstLeftHero, lstRightHero)==0)
            {
                report.NewFight(fightcount);
                // GetAliveHero returns the first living hero in list order, so a side's heroes
                // enter one after another; the loop condition ensures both sides still have one.
                nextHero_left = GetAliveHero(lstLeftHero);
                nextHero_right = GetAliveHero(lstRightHero);
                //在战斗之前处理死亡->出场的继承
                previousHero_left = InitHeroBeforeFight(previousHero_left, nextHero_left);
                // A survivor keeps fighting with its buffs cleared, while a replacement inherits
                // the fallen hero's buffs and energy; the returned hero becomes the current
                // fighter.
                previousHero_right = InitHeroBeforeFight(previousHero_right, nextHero_right);

                //获取英雄增加的buff
                report.SetFightHero(previousHero_left, (int)EGroupIndex.LEFT, buffmgr.GetBuffByType(previousHero_left, 0));
                report.SetFightHero(previousHero_right, (int)EGroupIndex.RIGHT, buffmgr.GetBuffByType(previousHero_right, 0));
             
                // Higher quick acts first and ties go to the left side; e.g. quick 80 vs 80 gives
                // LEFT, 70 vs 90 gives RIGHT.
                firstActId = previousHero_left.quick >= previousHero_right.quick ? (int)EGroupIndex.LEFT : (int)EGroupIndex.RIGHT;
         
                //战斗
                int fightResult = HeroFight(previousHero_left, previousHero_right, firstActId);
                // HeroFight returns LOSE when the left fighter died and WIN otherwise.
                report.FightResult(fightResult);

                // The right fighter's remaining HP is recorded after every fight, whether it
                // survived or not.
                report.SetNpcLeftHP(previousHero_right);

                fightcount++;
            }

            // fightcount counts fights, not rounds; rounds per fight are recorded inside
            // HeroFight.
            report.SetFightCount(fightcount);
            report.SetBattleResult(CheckWinner(lstLeftHero, lstRightHero));
            return true;
        }

        //添加入场时携带的能量，出场继承能量，在战斗前操作
        private void AddInitialEnergy(List<BattleHeroData> lstLeft, List<BattleHeroData> lstRight)
        {
            // Only the first left hero receives its initenergyadd, while every right hero does;
            // later left heroes get energy at entry only by inheriting it.
            lstLeft[0].AddEnergy(lstLeft[0].initenergyadd);
            foreach (var hero in lstRight)
            { 
                hero.AddEnergy(hero.initenergyadd);
            }
        }

        /// <summary>
        /// 战斗前进行英雄初始化，如能量传承，buff继承
        /// </summary>
        /// <param name="preHero"></param>
        /// <param name="nextHero"></param>
        private BattleHeroData InitHeroBeforeFight(BattleHeroData preHero, BattleHeroData nextHero)
        {
            // A null preHero means this is the first fight, so nothing is inherited.
            if (preHero == null)
            {
                //刚开始战斗，上一个英雄为null，无须初始化
                return nextHero;
            }
            // A different hero means the previous one died: buffs move over through
            // buffmgr.Inherit and the energies add, e.g. 40 on the fallen hero plus 10 on the
            // newcomer gives 50. The same hero means it survived, so its buffs are cleared before
            // the next fight.
            if (preHero != nextHero)
            {
                //英雄死亡出场
                buffmgr.Inherit(preHero, nextHero);
                //继承能量
                nextHero.energy = nextHero.energy + preHero.energy;
            }
            else
            {
                //非死亡出场
                ClearBuff(nextHero);
            }
            return nextHero;
        }

        //内力对战
        private void HeroNeiliFight(List<BattleHeroData> lHeroList, List<BattleHeroData> rHeroList)
        {
            // Compares the summed neili of both sides and cuts HP on the losing side, or on both
            // sides on a tie, through NeiliPunish. It records the outcome as 0 for a tie, 1 for a
            // left win and 2 for a right win, then runs level suppression.
            int neiliLeft = 0;
            int neiliRight = 0;
            //左侧总内力
            for (int i = 0; i < lHeroList.Count; i++)
            {
                neiliLeft = neiliLeft + lHeroList[i].neili;
            }
            //右侧总内力
            for (int i = 0; i < rHeroList.Count; i++)
            {
                neiliRight = neiliRight + rHeroList[i].neili;
            }

            var lstReport = new List<Dbase>();
            // The punishment modifiers come only from the first left hero: reduceSelf lowers the
            // left side's loss and addEnemy raises the right side's loss.
            int reduceSelf = lHeroList[0].neilipunishreduce_self;
            int addEnemy = lHeroList[0].neilipunishadd_enemy;
            //左侧内力等级
            NeiliInfo ninfoLeft = ConfigMgr.Instance.GetNeiliInfo(lHeroList[0].neiliid);
            int neiliLevelLeft = ninfoLeft != null ? ninfoLeft.level_id : 0; ;
            //右侧内力等级      
            NeiliInfo ninfoRight = ConfigHelper.GetNeiliInfo(neiliRight);
            int neiliLevelRight = ninfoRight != null ? ninfoRight.level_id : 0;

            bool IsLeftWinned = false;
            // On a tie both sides lose HP from the flat 20% base: e.g. reduceSelf 5 gives the left
            // side 15%, and addEnemy 10 gives the right side 30%.
            if (neiliLeft == neiliRight)
            {
                //left惩罚left，right惩罚right
                NeiliPunish(lHeroList, lstReport, 0 - reduceSelf);
                NeiliPunish(rHeroList, lstReport, addEnemy);

                report.SetNeiliResult(0);
            }
            else if (neiliLeft > neiliRight)
            {
                IsLeftWinned = true;
                // The five-argument overload scales the loss by how far the loser's total falls
                // short of the winner's.
                NeiliPunish(rHeroList, lstReport, neiliLeft, neiliRight, addEnemy);

                report.SetNeiliResult(1);
            }
            else
            {
                NeiliPunish(lHeroList, lstReport, neiliRight, neiliLeft, 0 - reduceSelf);

                report.SetNeiliResult(2);
            }

            // Unless the left side won outright (a tie included), the first left hero's energy
            // props are cleared.
            if (IsLeftWinned == false)
            {
                lHeroList[0].ClearEnergyProp();
            }

            //再计算境界压制
            //这里需要重新计算
            NeiliLevelPress(lHeroList, rHeroList);

            // All punishment entries from both sides are reported together after the suppression
            // step.
            report.SetNeiliResult(lstReport);
        }

        private void NeiliPunish(List<BattleHeroData> HeroList, List<Dbase> lstReport, int addition)
        {
            // Flat punishment: the percent is 20 plus addition, clamped to 0–100, and each hero
            // loses hp times that percent, rounded. Example: addition −5 gives 15, so 1000 hp
            // loses 150. Each hero gets one report entry with id, isnpc, dmg and ratio.
            int punishRatio = 20 + addition;
            punishRatio = Math.Min(punishRatio, 100);
            punishRatio = Math.Max(punishRatio, 0);

            int hpreduce = 0;
            Dbase reportData = null;
            for (int i = 0; i < HeroList.Count; i++)
            {
                reportData = new Dbase();
                hpreduce = (int)Math.Round(HeroList[i].hp * (punishRatio * 1f / 100f));
                HeroList[i].hp = HeroList[i].hp - hpreduce;

                reportData.Add("id", HeroList[i].id);
                reportData.Add("isnpc", HeroList[i].isNpc);
                reportData.Add("dmg", hpreduce);
                reportData.Add("ratio", punishRatio);
                lstReport.Add(reportData);
            }
        }

        private void NeiliPunish(List<BattleHeroData> HeroList, List<Dbase> lstReport, int neiliWinner, int neiliLoser, int addition)
        {
            int hpreduce = 0;
            Dbase reportData = null;
            //计算惩罚比例0~1,0.2+min{ 0.15, 内力差/败者内力*0.15 }+ 压制基础值/100
            float punishRatio = 0.2f + (float)Math.Min(0.15, (neiliWinner - neiliLoser) / (float)Math.Max(neiliLoser, 1) * 0.15f);
            punishRatio += addition * 0.01f;

            punishRatio = Math.Max(punishRatio, 0);
            punishRatio = Math.Min(punishRatio, 100);

            for (int i = 0; i < HeroList.Count; i++)
            {
                reportData = new Dbase();
                hpreduce = (int)Math.Round(HeroList[i].hp * (punishRatio));
                HeroList[i].hp = HeroList[i].hp - hpreduce;

                reportData.Add("id", HeroList[i].id);
                reportData.Add("isnpc", HeroList[i].isNpc);
                reportData.Add("dmg", hpreduce);
                // Unlike the flat overload, the ratio is stored as a float percent, e.g. 27.5.
                reportData.Add("ratio", punishRatio * 100f);
                lstReport.Add(reportData);
            }
        }

        //境界压制
        private void NeiliLevelPress(List<BattleHeroData> lHeroList, List<BattleHeroData> rHeroList)
        {
            // Gives the side with the higher realm a damage bonus and the other side a penalty,
            // both written to damageadd. Realms compare first by exlevel_id, then by level_id,
            // then by id; matching ids leave damageadd untouched.
            int neiliLeft = 0;
            int neiliRight = 0;
            //左侧总内力
            for (int i = 0; i < lHeroList.Count; i++)
            {
                neiliLeft = neiliLeft + lHeroList[i].neili;
            }
            //右侧总内力
            for (int i = 0; i < rHeroList.Count; i++)
            {
                neiliRight = neiliRight + rHeroList[i].neili;
            }

            //左侧内力的附加等级
            int exlevel_left = 0;
            //右侧内力附加等级
            int exlevel_right = 0;
            //左侧内力等级
            int levelLeft = 0;
            //右侧内力等级
            int levelRight = 0;
            //左侧内力ID,为了确保右侧不与左侧相同
            int IDLeft = 0;
            //右侧内力ID
            int IDRight = 0;


            // As in HeroNeiliFight, the left entry comes from the first hero's neiliid and the
            // right entry from the right side's summed neili; a missing entry leaves the values at
            // 0.
            NeiliInfo ninfo = ConfigMgr.Instance.GetNeiliInfo(lHeroList[0].neiliid);//左侧境界
            if (ninfo != null)
            {
                exlevel_left = ninfo.exlevel_id;
                levelLeft = ninfo.level_id;
                IDLeft = ninfo.id;
            }
            //右侧内力ID       
            ninfo = ConfigHelper.GetNeiliInfo(neiliRight);
            if (ninfo != null)
            {
                exlevel_right = ninfo.exlevel_id;
                levelRight = ninfo.level_id;
                IDRight = ninfo.id;
            }
            // Equal ids count as equal realms, including when both lookups fail.
            if(IDLeft == IDRight)
            {
                return;
            }
            int coefficient = 25;
            int addtion = 50;
            int coefficientPunish = 50;
            int pressLevel = 0;
            List<BattleHeroData> winHeroLst = null;
            List<BattleHeroData> lossHeroLst = null;
            // Each tier uses its own constants: bonus = gap × coefficient + addtion and penalty =
            // −coefficientPunish. Example: exlevel 3 vs 1 gives 2 × 100 + 50 = 250 to the winners
            // and −60 to the losers; level 5 vs 4 gives 50 and −30; ids 12 vs 10 give 10 and −10.
            if (exlevel_left != exlevel_right)
            {
                winHeroLst = exlevel_left > exlevel_right ? lHeroList : rHeroList;
                lossHeroLst = exlevel_left > exlevel_right ? rHeroList : lHeroList;
                pressLevel = Math.Abs(exlevel_left - exlevel_right);
                coefficient = 100;
                addtion = 50;
                coefficientPunish = 60;
            }
            else if (levelLeft != levelRight)
            {
                winHeroLst = levelLeft > levelRight ? lHeroList : rHeroList;
                lossHeroLst = levelLeft > levelRight ? rHeroList : lHeroList;
                pressLevel = Math.Abs(levelLeft - levelRight);
                coefficient = 25;
                addtion = 25;
                coefficientPunish = 30;
            }
            else
            {
                winHeroLst = IDLeft > IDRight ? lHeroList : rHeroList;
                lossHeroLst = IDLeft > IDRight ? rHeroList : lHeroList;
                pressLevel = Math.Abs(IDLeft - IDRight);
                coefficient = 5;
                addtion = 0;
                coefficientPunish = 10;
            }

            int damageUpdate = pressLevel * coefficient + addtion;
            int damagePunish = coefficientPunish * -1;
            for (int i = 0; i < winHeroLst.Count; i++)
            {
                // damageadd is overwritten, not accumulated; BattleCalc.DamagePress applies it as
                // a percent.
                winHeroLst[i].damageadd = damageUpdate;
            }
            for (int j = 0; j < lossHeroLst.Count; j++)
            {
                lossHeroLst[j].damageadd = damagePunish;
            }
        }

        /// <summary>
        /// 全局奇穴技能攻击效果
        /// </summary>
        /// <param name="LeftHero"></param>
        /// <param name="RightHero"></param>
        /// <param name="FirstActCamp"></param>
        /// <returns></returns>
        private int HeroFight(BattleHeroData LeftHero, BattleHeroData RightHero, int FirstActCamp)
        {
            // Runs rounds until one fighter dies or 30 rounds pass; the acting order fixed by
            // FirstActCamp holds for the whole fight.
            int roundCount = 0;
            //firstHero ：先出手方 secondHero：后出手方
            BattleHeroData firstHero = FirstActCamp == (int)EGroupIndex.LEFT ? LeftHero : RightHero;
            BattleHeroData secondHero = FirstActCamp == (int)EGroupIndex.LEFT ? RightHero : LeftHero;

            bool IsFullRound = false;
            while (LeftHero.alive && RightHero.alive)
            {
                //有可能会死循环，不过目前有战报战斗，就直接判玩家输
                //PVE不可能是死循环，所以不做特别处理
                if(roundCount >= 30)
                {
                    IsFullRound = true;
                    break;
                }
                
                // Round 0 also turns damageadd into buffs before the first action.
                report.NewRound(roundCount);
                
                if(roundCount == 0)
                {
                    //回合数0执行的逻辑
                    FirstRoundInit(LeftHero, RightHero);
                }

                //回合的具体执行阶段
                RunRound(firstHero, secondHero);

                roundCount++;
            }
            report.SetRoundCount(roundCount);

            // At the round cap a loser is forced with Hurt(int.MaxValue): against an NPC the
            // player side loses, and between two players the hero acting second loses. If both are
            // NPCs, the left-NPC branch applies and the right hero dies.
            if(IsFullRound == true)
            {
                //强制处理玩家失败
                if(LeftHero.isNpc)
                {
                    //左侧Npc强制处理右侧玩家失败
                    RightHero.Hurt(int.MaxValue);
                }
                else if(RightHero.isNpc)
                {
                    //右侧Npc 强制处理 左侧玩家失败
                    LeftHero.Hurt(int.MaxValue);
                }
                else
                {
                    //都是玩家，达到回合上限则判是后出手方失败
                    secondHero.Hurt(int.MaxValue);
                }

                report.SetFullRountFlag(1);
            }

            // The result is from the left side's point of view.
            if (LeftHero.alive == false)
            {
                return (int)EFightStatus.LOSE;
            }
            else
            {
                return (int)EFightStatus.WIN;
            }
        }

        /// <summary>
        /// 0回合是特殊的（由于buff都是回合作用结束后，检查消逝日期，这里是0回合为特例，0回合时战斗双方，只要有buff加的攻击时不消逝，到1回合才检查消逝
        /// </summary>
        /// <param name="leftHero"></param>
        /// <param name="rightHero"></param>
        private void FirstRoundInit(BattleHeroData leftHero, BattleHeroData rightHero)
        {
            // Gives each fighter buff 1 when its damageadd is positive and buff 2 when negative;
            // zero adds nothing. Going through AddBuff puts these buffs in the report.
            BattleHeroData[] heros = new BattleHeroData[] { leftHero, rightHero };
            BattleHeroData hero = null;
            for (int i = 0; i < heros.Length; i++)
            {
                hero = heros[i];
                if (hero.damageadd != 0)
                {
                    if (hero.damageadd > 0)
                    {
                        AddBuff(hero, 1);
                    }
                    else
                    {
                        AddBuff(hero, 2);
                    }
                }
            }
        }

        private void RunRound(BattleHeroData firstHero, BattleHeroData secondHero)
        {
            //回合开始前buff结算，有出现结算时英雄HP为0的可能，这种情况不行动
            if (firstHero.alive && secondHero.alive)
            {
                // The first hero acts only if both are alive, and the check repeats for the second
                // hero, since the first action may have killed someone. The spliters separate the
                // first action, the second action and the buff phase.
                HeroAction(firstHero, secondHero);
            }

            report.AddSpliter();
            //后手操作
            if (firstHero.alive && secondHero.alive)
            {
                HeroAction(secondHero, firstHero);
            }
            report.AddSpliter();

            // Buffs advance by one round only after both actions.
            DealBuff();
            report.AddSpliter();
        }

        private void DealBuff()
        {
            // Every buff returned by UpdataAllBuff is reported as removed for its owner, cast back
            // to BattleHeroData.
            List<Buff> removedBuffs = buffmgr.UpdataAllBuff(1);

            for (int i = 0; i < removedBuffs.Count; i++)
            {
                RemoveBuff((BattleHeroData)removedBuffs[i].owner, removedBuffs[i].info.id);
            }
        }

        /// <summary>
        /// 英雄行动
        /// </summary>
        /// <param name="me"></param>
        /// <param name="enemy"></param>
        private void HeroAction(BattleHeroData me, BattleHeroData enemy)
        {
            // With canskill, skills chain: skill 1 always fires, skill 2 only if Canskill2 is set
            // and both are still alive, and skill 3 only after skill 2 and if Canskill3 is set.
            // Otherwise the hero makes a normal attack.
            if (me.canskill)
            {
                #region 技能发动
                //发动技能播放技能动画
                //再计算伤害，最后因为会有技能发动前能量已经消失的，所以先计算完伤害再消耗技能
                report.Skill(me.camp, me.skillid_1, me.id, 1, me, enemy);
                //技能消耗能量及回能量
                LoseEnergy(me, me.skillcost_1, 1);
                // Energy is spent and regained only for skill 1, before it fires; skills 2 and 3
                // cost nothing here.
                EarnEnergy(me, me.skillenergyadd, 1);
                //触发能量类技能
                me.skill1.Fire(me, enemy, this);
                // Stops the chain as soon as either hero is dead.
                if (!me.alive || !enemy.alive)
                    return;
                if (me.Canskill2)
                {
                    report.AddSpliter();
                    report.Skill(me.camp, me.skillid_2, me.id, 2, me, enemy);
                    me.skill2.Fire(me, enemy, this);
                    if (!me.alive || !enemy.alive)
                        return;
                    if (me.Canskill3)
                    {
                        report.AddSpliter();
                        report.Skill(me.camp, me.skillid_3, me.id, 3, me, enemy);
                        me.skill3.Fire(me, enemy, this);
                        return;
                    }
                }
                #endregion 技能发动
            }
            else
            {
                #region 英雄普通攻击
                // Damage comes from one BattleCalc.ADamageCalc call; IsMiss and IsAgainst return
                // false, so the hit always lands.
                report.Attack(me.camp, me.id, me, enemy);
                //英雄报攻击
                int hurtval = BattleCalc.ADamageCalc(me, enemy, this);
                //目前根据PVE设置只有招式击中与未击中两种情况
                if (!IsMiss(enemy))
                {
                    //暂时没有免疫效果，只有闪避没有招架，所以没有免疫时才受伤
                    if (!IsAgainst(enemy))
                    {
                        //普通攻击播放攻击动画
                        //报击中,结算技伤害
                        Hurt(enemy, (int)EDamageSource.NORMAL_ATTACK, DamageTypeDefine.A, hurtval);
                        //普攻攻击方回能
                        EarnEnergy(me, 100, 1);
                        // On a hit the attacker gains 100 plus attackenergyadd, and the defender
                        // gains 25 plus hurtenergyadd. Each gain goes through EarnEnergy, so it is
                        // reported, and a hero killed by the hit gains nothing.
                        EarnEnergy(me, me.attackenergyadd, 1);
                        //普攻受击方回能
                        EarnEnergy(enemy, 25, 1);
                        EarnEnergy(enemy, enemy.hurtenergyadd, 1);
                    }
                }
                #endregion
            }
        }
        //检测是否分出胜负
        private int CheckWinner(List<BattleHeroData> LstLeftHero, List<BattleHeroData> LstRightHero)
        {
            // The right side is checked first, so if both sides are dead, or the right list is
            // empty, WIN is returned; NULL means both sides still have someone alive.
            bool flag = true;
            for (int i = 0; i < LstRightHero.Count; i++)
            {
                if (LstRightHero[i].alive == true)
                {
                    flag = false;
                    break;
                }
            }
            if (flag == true)
                return (int)EFightStatus.WIN;

            flag = true;
            for (int i = 0; i < LstLeftHero.Count; i++)
            {
                if (LstLeftHero[i].alive == true)
                {
                    flag = false;
                    break;
                }
            }
            if (flag == true)
                return (int)EFightStatus.LOSE;

            return (int)EFightStatus.NULL;
        }

        /// <summary>
        /// 获取存活英雄
        /// 意义：每组英雄都只出去一次，边界情况：同一时刻有多个阵亡时的处理
        /// </summary>
        private BattleHeroData GetAliveHero(List<BattleHeroData> lst)
        {
            // Returns null when nobody in the list is alive.
            for (int i = 0; i < lst.Count; i++)
            {
                if (lst[i].alive)
                {
                    return lst[i];
                }
            }

            return null;
        }

        //防止BUFF闪避模块
        #region 闪避招架报道或者拼点模块
        //目前只有是否招架，是否击中两种情况的模块

        //用于判断是否攻击对手是否免疫
        private bool IsAgainst(BattleHeroData acceptor)
        {
            return false;
        }

        //用于判断是否攻击对手被攻击方是否闪避
        private bool IsMiss(BattleHeroData acceptor)
        {
            return false;
        }
        #endregion
        #region Ibattle实现部分

        /// <summary>
        /// Ignored for a null or dead hero; when CanMiss is true a miss cancels the damage, and a
        /// hit goes through Hurt with source SKILL.
        /// </summary>
        public void SkillDamage(BattleHeroData hero, int dmgtype, int dmg, bool CanMiss)
        {
            if (hero == null)
                return;
            if (!hero.alive)
                return;
            //飘字和预警条都会调用这个模块，为了效率加几次数判断，飘字在前
            if (CanMiss == true)
            {
                //飘字，当前不设计miss，预警条逻辑也简单，闪避为前提，技能伤害false
                if (IsMiss(hero) == true)
                {
                    return;
                }
            }

            if (!IsAgainst(hero))
            {
                Hurt(hero, (int)EDamageSource.SKILL, dmgtype, dmg);
            }

        }

        public void Hurt(BattleHeroData hero, int src, int dmgtype, int dmg)
        {
            // Damage to a dead hero is dropped without a report entry; the reported amount is dmg
            // as passed in.
            if (!hero.alive)
            {
                return;
            }
            hero.Hurt(dmg);
            report.Hurt(hero.camp, src, dmgtype, dmg);
        }

        public void AddBuff(BattleHeroData hero, int buffID)
        {
            // The config lookup only checks the id; when buffmgr.AddBuff returns null, nothing is
            // reported.
            if (ConfigMgr.Instance.GetBuffInfo(buffID) == null)
            {
                new System.Exception(string.Format(LanguageMgr.Instance.GetText("BATTLE_379", "找不到BuffID={0}"), buffID));
            }
            var b = buffmgr.AddBuff(buffID, null, hero);
            if (b != null)
            {
                report.AddBuff(hero.camp, buffID, b.multiple, b.round);
            }
        }
        /// <summary>
        /// Only writes the removal to the report; buffmgr is not touched here.
        /// </summary>
        public void RemoveBuff(BattleHeroData hero, int buffID, bool playonly = true)
        {
            report.RemoveBuff(hero.camp, buffID);
        }

        /// <summary>
        /// Removes all of this hero's buffs from buffmgr; called when a fighter survives into the
        /// next fight.
        /// </summary>
        public void ClearBuff(BattleHeroData hero)
        {
            buffmgr.RemoveBuff(hero);
        }

        /// <summary>
        /// Like Hurt, ignores dead heroes and reports heal as requested.
        /// </summary>
        public void Heal(BattleHeroData hero, int heal, int src)
        {
            if (!hero.alive)
            {
                return;
            }

            hero.Heal(heal);

            report.Heal(hero.camp, heal, src);
        }

        /// <summary>
        /// 扣除指定英雄能量
        /// </summary>
        /// <param name="hero"></param>
        /// <param name="val"></param>
        public void LoseEnergy(BattleHeroData hero, int val, int auto = 0)
        {
            if (!hero.alive)
                return;
            // A change is reported only when the hero's LoseEnergy returns true, with the new
            // energy, the requested amount and the auto flag.
            if (hero.LoseEnergy(val))
            {
                report.EnergyChanged(hero.camp, hero.energy, val, auto);
            }
        }


        public void EarnEnergy(BattleHeroData hero, int val, int auto = 0)
        {
            if (!hero.alive)
                return;
            // As in LoseEnergy, a change is reported only when AddEnergy returns true.
            if (hero.AddEnergy(val))
            {
                report.EnergyChanged(hero.camp, hero.energy, val, auto);
            }
        }

        //判断是否有指定的buff
        public bool HasBuff(BattleHeroData hero, int bufftypeid)
        {
            // Matches by buff id through buffmgr.GetBuffById.
            return buffmgr.GetBuffById(hero, bufftypeid) != null;
        }

        public int GetBuffTimes(BattleHeroData hero, int bufftypeid)
        {
            Buff b = buffmgr.GetBuffById(hero, bufftypeid);
            // This returns the multiple of the buff with that id, or 0 when there is none.
            return b != null ? b.multiple : 0;
        }

        //获目标取调整值
        public DeltaData GetAttribAdjust(BattleHeroData hero, string key)
        {
            // The adjustment for an attribute key comes from buffmgr.GetBuffAttribts for this
            // hero.
            return buffmgr.GetBuffAttribts(hero, key);
        }

        public List<Buff> GetBuffList(BattleHeroData hero)
        {
            return buffmgr.GetOwnerAllBuffs(hero);
        }

        #endregion
    }
}
