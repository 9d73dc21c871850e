/*
 * Builds and drives one row of a daily task list: each row shows one ActivityItem with its
 * progress, description, icon and buttons. SetData reads the player's progress records from the
 * IDaily logic module, writes a "current/target" label, and decides which of the submit button,
 * the go button or the finished marker is visible. ShowIcon then calls GetIcon, which fills the
 * description, may start async texture loads, and returns the sprite name. OnClickSubmit sends the
 * item to IDaily and reports back through the owning PanelDaily. OnClickConduct opens another
 * screen chosen by the stored item type. Init must run before a submit result arrives, and SetData
 * must run before either button is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyItem : MonoBehaviour {
    /// <summary>
    /// Switched on together with objFinish whenever the item counts as complete, both when records
    /// are loaded and after a successful submit; SetData never switches it off again.
    /// </summary>
    public GameObject objColore;
    /// <summary>
    /// Finished marker; SetData hides it first and shows it again only when the record value
    /// reaches the target.
    /// </summary>
    public GameObject objFinish;
    /// <summary>
    /// Progress text in the form "value/target", with the value capped at the target.
    /// </summary>
    public UILabel labelLimit;
    /// <summary>
    /// Receives an animal portrait loaded asynchronously; ClearTex empties it on every SetData so a
    /// reused row does not show the previous item's picture.
    /// </summary>
    public UITexture TexAnimal;
    /// <summary>
    /// Receives a prop icon loaded asynchronously; ClearTex empties it alongside TexAnimal.
    /// </summary>
    public UITexture TexProp;
    /// <summary>
    /// Shown only when the item's prop has type Prop.TYPE_FRAGMENT, in the buy, get and submit
    /// branches; other branches leave its visibility as it was.
    /// </summary>
    public UISprite Fragment;
    /// <summary>
    /// Toggled only in the release-animal branch, on when the prop has type Prop.TYPE_CROWM.
    /// </summary>
    public UISprite Crowm;

    /// <summary>
    /// Visible only for TYPE_SUBMIT items that are not yet complete; the go button is used for
    /// every other type.
    /// </summary>
    public UIButton btnSubmit;
    public UILabel labelSubmit;
    public UIButton btnConduct;
    public UILabel labelConduct;
    public UISprite spriteIcon;
    public UILabel labelDescribe;
    public UILabel labelPoint;
    public UILabel labelFinish;

    /// <summary>
    /// Owning panel, set by Init; OnSubmit calls it to refresh progress, play the effect and reload
    /// the list.
    /// </summary>
    PanelDaily mPanelDaily;
    /// <summary>
    /// Copy of mData.type made in ShowIcon; EnterIcon uses it to pick the screen to open.
    /// </summary>
    int Type;
    ActivityItem mData;
    /// <summary>
    /// Kept between calls; GetIcon branches that do not assign it return whatever name an earlier
    /// item left here, or null on the first call.
    /// </summary>
    string iconName;
    DiaryData mDiaryData;
    /// <summary>
    /// Progress records keyed by activity item id; SetData replaces this reference with the
    /// module's own dictionary on each call.
    /// </summary>
    Dictionary<long, ActivityRecord> mRecords = new Dictionary<long, ActivityRecord>();
    /// <summary>
    /// Record found for the current item during the last SetData; it is only read inside that
    /// method.
    /// </summary>
    ActivityRecord Record;

    /// <summary>
    /// Has to be called before any submit result comes back, because OnSubmit uses mPanelDaily
    /// without checking it.
    /// </summary>
    public void Init(PanelDaily panel) {
        mPanelDaily = panel;
    }

    /// <summary>
    /// Resets the visuals, works out the progress text from the records, sets the fixed button
    /// labels and finally builds the icon and description.
    /// </summary>
    public void SetData(ActivityItem data) {
        mData = data;

        // A null item returns here before anything is touched, so the row keeps whatever the
        // previous item left on screen.
        if (mData == null)
        {
            return;
        }
        ClearTex();
        // Both the diary data and the record dictionary come from the same IDaily module; the loop
        // below walks the diary's record list and then looks each matching item up in the
        // dictionary.
        mDiaryData = InstanceMng.instance.GetLogicModule<IDaily>().daily;
        mRecords = InstanceMng.instance.GetLogicModule<IDaily>().records;

        // Chooses the starting button for each type; the record check below can hide both buttons
        // again once the item is complete.
        if (mData.type == ActivityItem.TYPE_SUBMIT) {
            objFinish.SetActive(false);
            btnSubmit.gameObject.SetActive(true);
            btnConduct.gameObject.SetActive(false);
        } else {
            btnConduct.gameObject.SetActive(true);
            btnSubmit.gameObject.SetActive(false);
            objFinish.SetActive(false);
        }
        // An empty dictionary means no progress is stored at all, so the label falls through to
        // "0/target".
        if(mRecords.Count != 0) {
            // Each record that belongs to another item writes "0/target", and a matching record
            // with a nonzero value overwrites that and stops the loop. A match whose value is 0
            // does not break, so the records after it still run.
            for (int i = 0; i < mDiaryData.records.Count; i++) {
                if (mData.id == mDiaryData.records[i].activityItemId) {
                    // Needs every item id found in the diary's record list to be a key in mRecords
                    // as well; otherwise the dictionary indexer throws KeyNotFoundException.
                    Record = mRecords[mData.id];
                    if (Record.value == 0) {
                        labelLimit.text = string.Format("0/" + mData.target.ToString());
                    }
                    else {
                        // The value is capped for display: with value 7 and target 5 the label
                        // reads "5/5" and the item is marked finished with both buttons hidden.
                        if (Record.value >= mData.target) {
                            labelLimit.text = string.Format(mData.target.ToString() + "/" + mData.target.ToString());
                            if(Record.value >= mData.target) {
                                objFinish.SetActive(true);
                                btnConduct.gameObject.SetActive(false);
                                btnSubmit.gameObject.SetActive(false);
                                objColore.SetActive(true);
                            }
                            break;
                        }
                        else {
                            // Partial progress is shown as it is, for example value 3 and target 5
                            // gives "3/5", and the buttons stay as chosen above.
                            labelLimit.text = string.Format(Record.value.ToString() + "/" + mData.target.ToString());
                            break;
                        }
                    }
                }
                else {
                    labelLimit.text = string.Format("0/" + mData.target.ToString());
                }
            }
        }
        else {
            // With no records at all the item shows zero progress, for example "0/5" for a target
            // of 5.
            labelLimit.text = string.Format("0/" + mData.target.ToString());
        }

        // Button and finished captions are fixed description ids looked up through GetDesc; they
        // are reassigned on every call.
        labelSubmit.text = InstanceMng.instance.GetDesc(280004);
        labelConduct.text = InstanceMng.instance.GetDesc(280005);
        labelFinish.text = InstanceMng.instance.GetDesc(280066);
        labelPoint.text = mData.point.ToString();
        // Runs last so that GetIcon sees the mData just stored and can overwrite labelDescribe and
        // the textures after ClearTex.
        ShowIcon();
    }

    /// <summary>
    /// Sends the item id to the daily module; the result comes back asynchronously as a status code
    /// in OnSubmit.
    /// </summary>
    public void OnClickSubmit() {
        InstanceMng.instance.GetLogicModule<IDaily>().Submit(mData.id, OnSubmit);
    }

    /// <summary>
    /// Status 0 is success: the panel's progress is refreshed, the row switches to the finished
    /// look and the label is forced to "target/target". Any nonzero code picks a popup instead.
    /// </summary>
    void OnSubmit(int statusCode) {
        if (statusCode == 0) {
            mPanelDaily.RefreshProgress();
            objFinish.SetActive(true);
            objColore.SetActive(true);
            mPanelDaily.ShowEff();
            btnSubmit.gameObject.SetActive(false);
            labelLimit.text = string.Format(mData.target.ToString() + "/" + mData.target.ToString());
        } else {
            // Codes not listed here give no feedback and leave the row unchanged.
            switch (statusCode) {
                case StatusCode.NOT_ENOUGH_MONEY:
                    PopupMng.Show(UIState.NO_MONEY);
                    break;
                case StatusCode.NOT_ENOUGH_DIAMOND:
                    // UserChannel is called on uiInfo before the recharge popup is shown.
                    InstanceMng.instance.uiInfo.UserChannel();
                    PopupMng.Show(UIState.RECHARGE);
                    break;
                case StatusCode.NOT_ENOUGH_PROP:
                    PopupMsgBox.Alert(string.Empty, InstanceMng.instance.GetDesc(100011));
                    break;
                case StatusCode.ANIMAL_NO_ANIMAL:
                    PopupMsgBox.Alert(string.Empty, InstanceMng.instance.GetDesc(280009));
                    break;
                case StatusCode.ACTIVITY_NO_ITEM:
                    PopupMsgBox.Alert(string.Empty, InstanceMng.instance.GetDesc(280030));
                    // After this alert the daily list is fetched again and handed to the panel's
                    // UpdateInfo, so the panel can rebuild its rows from fresh data.
                    InstanceMng.instance.GetLogicModule<IDaily>().Get(mPanelDaily.UpdateInfo);
                    break;
            }
        }
    }

    /// <summary>
    /// Relies on Type having been set by ShowIcon during SetData; before that it is 0, and
    /// EnterIcon does nothing unless some ActivityItem type constant equals 0.
    /// </summary>
    public void OnClickConduct() {
        EnterIcon(Type);
    }

    public void ShowIcon() {
        // GetIcon is called for what it returns and also for its side effects: it writes
        // labelDescribe and may start texture loads. Type is copied only after that.
        spriteIcon.spriteName = GetIcon(mData.type);
        Type = mData.type;
    }

    private void ClearTex() {
        TexAnimal.mainTexture = null;
        TexProp.mainTexture = null;
    }

    /// <summary>
    /// ShowIcon always passes mData.type as type, so the branches that test type and those that
    /// test mData.type agree. Each branch sets the description text and usually the icon name.
    /// Branches for a specific animal or prop load a texture instead and leave iconName unchanged.
    /// </summary>
    private String GetIcon(int type) {
        if (mData.type == ActivityItem.TYPE_ADD_FRIEND) {
            labelDescribe.text = InstanceMng.instance.GetDesc(280013);
            iconName = "icon_22";
        }
        else if (type == ActivityItem.TYPE_BOOTH_DEAL) {
            labelDescribe.text = InstanceMng.instance.GetDesc(280021);
            iconName = "icon_32";
        }
        else if (type == ActivityItem.TYPE_BUY) {
            // A market buy with no animal or prop given gets a generic description and icon;
            // otherwise the branch below names the animal or prop.
            if (mData.limit == ActivityItem.DETAIL_TYPE_MARKET_ANIMAL && mData.animalDefId == 0) {
                labelDescribe.text = InstanceMng.instance.GetDesc(280062);
                iconName = "icon_18";
            }
            else if (mData.limit== ActivityItem.DETAIL_TYPE_MARKET_PROP&&mData.prop==null) {
                labelDescribe.text = InstanceMng.instance.GetDesc(280063);
                iconName = "icon_18";
            }
            else if (mData.prop != null||mData.animalDefId!=0) {
                // GetAnimalDef is called even when animalDefId is 0; its result is only read in
                // the branch where the id is nonzero.
                var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
                if (mData.animalDefId != 0) {
                    labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280031), GameTool.GetStringByLanguage(animalDef.name));
                    // The load finishes later, so the callback checks both that a texture arrived
                    // and that TexAnimal still exists, since Unity reports a destroyed component
                    // as null.
                    InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, delegate(string path, object obj, object param) {
                        Texture t = obj as Texture;
                        if (t != null && TexAnimal != null) {
                            TexAnimal.mainTexture = t;
                        }
                    });
                }
                else {
                    // When an animal id is set the prop branch is skipped, so Fragment is only
                    // updated for prop-based items.
                    if (mData.prop.type==Prop.TYPE_FRAGMENT) {
                        Fragment.gameObject.SetActive(true);
                    }
                    else {
                        Fragment.gameObject.SetActive(false);
                    }
                    labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280031), GameTool.GetStringByLanguage(mData.prop.name));
                    // Same deferred pattern as the animal portrait, writing into TexProp instead.
                    InstanceMng.instance.resLoader.GetUITex(mData.prop.icon, delegate(string path, object obj, object param) {
                        Texture t = obj as Texture;
                        if (t != null && TexProp != null) {
                            TexProp.mainTexture = t;
                        }
                    });
                }
                
            }
        }
        else if (mData.type == ActivityItem.TYPE_CHECKIN_COUNT) {
            labelDescribe.text = InstanceMng.instance.GetDesc(280018);
            iconName = "icon_27";
        }
        else if (type == ActivityItem.TYPE_CHEST) {
            // The chest icon is set whatever the limit is; a limit outside the three detail types
            // leaves the description as it was.
            if (mData.limit == ActivityItem.DETAIL_TYPE_CHEST_ONE) {
                labelDescribe.text = InstanceMng.instance.GetDesc(280035);
            }
            else if (mData.limit == ActivityItem.DETAIL_TYPE_CHEST_REPEAT) {
                labelDescribe.text = InstanceMng.instance.GetDesc(280036);
            }
            else if (mData.limit == ActivityItem.DETAIL_TYPE_CHEST_ENTER) {
                // The enter-chest text takes the target count as its format argument, for example
                // a target of 3 is placed into the description template.
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280048),mData.target);
            }
            iconName = "icon_34";
        }
        else if (mData.type == ActivityItem.TYPE_COST_DIAMOND) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280017), mData.target);
            iconName = "general_06";
        }
        else if (mData.type == ActivityItem.TYPE_EXP_UPGRADE) {
            labelDescribe.text = InstanceMng.instance.GetDesc(280014);
            iconName = "general_01";
        }
        else if (type == ActivityItem.TYPE_FEED) {
            labelDescribe.text = InstanceMng.instance.GetDesc(280034);
            iconName = "icon_10";
        }
        else if (type == ActivityItem.TYPE_GET) {
            // limit picks the currency: money and diamond use text templates with the target
            // amount, and anything else is treated as getting a specific animal or prop.
            if (mData.limit == ActivityItem.DETAIL_TYPE_MONEY)
            {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280040), mData.target);
                iconName = "general_05";
            }
            else if (mData.limit == ActivityItem.DETAIL_TYPE_DIAMOND) {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280041), mData.target);
                iconName = "general_06";
            } else {
                // If neither animalDefId nor prop is set, no description or icon is written here
                // and the previous values stay.
                var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
                if(mData.animalDefId != 0) {
                    labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280033), GameTool.GetStringByLanguage(animalDef.name));
                    InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, delegate (string path, object obj, object param) {
                        Texture t = obj as Texture;
                        if (t != null && TexAnimal != null) {
                            TexAnimal.mainTexture = t;
                        }
                    });
                }
                else if (mData.prop != null) {
                    if (mData.prop.type == Prop.TYPE_FRAGMENT) {
                        Fragment.gameObject.SetActive(true);
                    }
                    else {
                        Fragment.gameObject.SetActive(false);
                    }
                    labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280033), GameTool.GetStringByLanguage(mData.prop.name));
                    InstanceMng.instance.resLoader.GetUITex(mData.prop.icon, delegate (string path, object obj, object param) {
                        Texture t = obj as Texture;
                        if (t != null && TexProp != null) {
                            TexProp.mainTexture = t;
                        }
                    });
                }
            }
        }
        else if (mData.type == ActivityItem.TYPE_HAVE_ANIMAL) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280015), mData.target);
            iconName = "general_fangyangkongjian";
        }
        else if (mData.type == ActivityItem.TYPE_LOGIN_COUNT) {
            labelDescribe.text = InstanceMng.instance.GetDesc(280016);
            iconName = "pet_diary_icon";
        }
        else if (type == ActivityItem.TYPE_MONEY) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280037), mData.target);
            iconName = "general_05";
        }
        else if (type == ActivityItem.TYPE_PROP_MIX) {
            // Only a mix item with limit 0, no animal and no prop gets the generic mix text and
            // icon; the else branch reads mData.prop.name when animalDefId is 0.
            if (mData.limit == 0 && mData.animalDefId == 0 && mData.prop == null) {
				labelDescribe.text = InstanceMng.instance.GetDesc (280064);
				iconName = "icon_15";
			} else {
				var animalDef = InstanceMng.instance.GetLogicModule<IAnimal> ().GetAnimalDef (mData.animalDefId);
				if (mData.animalDefId != 0) {
					labelDescribe.text = String.Format (InstanceMng.instance.GetDesc (280022), GameTool.GetStringByLanguage (animalDef.name));
					InstanceMng.instance.resLoader.GetUITex (animalDef.portrait, delegate(string path, object obj, object param) {
						Texture t = obj as Texture;
						if (t != null && TexAnimal != null) {
							TexAnimal.mainTexture = t;
						}
					});
				} else {
					labelDescribe.text = String.Format (InstanceMng.instance.GetDesc (280022), GameTool.GetStringByLanguage (mData.prop.name));
					InstanceMng.instance.resLoader.GetUITex (mData.prop.icon, delegate(string path, object obj, object param) {
						Texture t = obj as Texture;
						if (t != null && TexProp != null) {
							TexProp.mainTexture = t;
						}
					});
				}
			}
        }
        else if (mData.type == ActivityItem.TYPE_STORAGE_UPGRADE) {
            labelDescribe.text = InstanceMng.instance.GetDesc(280020);
            iconName = "general_fangyangkongjian";
        }
        else if (mData.type == ActivityItem.TYPE_SUBMIT) {
            // With no animal or prop the submit text is formatted with the target amount;
            // otherwise it is formatted with the localized animal or prop name.
            if (mData.animalDefId == 0 && mData.prop == null) {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280038), mData.target);
                iconName = "general_05";
            } else {
                var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
                if (mData.animalDefId != 0) {
                    labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280038), GameTool.GetStringByLanguage(animalDef.name));
                    InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, delegate(string path, object obj, object param) {
                        Texture t = obj as Texture;
                        if (t != null && TexAnimal != null) {
                            TexAnimal.mainTexture = t;
                        }
                    });
                } else {
                    if (mData.prop.type == Prop.TYPE_FRAGMENT) {
                        Fragment.gameObject.SetActive(true);
                    }
                    else {
                        Fragment.gameObject.SetActive(false);
                    }
                    labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280038), GameTool.GetStringByLanguage(mData.prop.name));
                    InstanceMng.instance.resLoader.GetUITex(mData.prop.icon, delegate(string path, object obj, object param) {
                        Texture t = obj as Texture;
                        if (t != null && TexProp != null) {
                            TexProp.mainTexture = t;
                        }
                    });
                }
            }
        }
        else if (mData.type == ActivityItem.TYPE_VISIT_FRIEND) {
            labelDescribe.text = InstanceMng.instance.GetDesc(280012);
            iconName = "icon_22";
        }
        else if (mData.type == ActivityItem.TYPE_VISIT_NPC) {
            labelDescribe.text = InstanceMng.instance.GetDesc(280011);
            iconName = "icon_22";
        }
        else if (mData.type == ActivityItem.TYPE_RELEASE_ANIMAL) {
            // Release items read mData.prop.name whenever animalDefId is 0, so such items must
            // carry a prop.
            var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
            if (mData.animalDefId != 0) {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280019), GameTool.GetStringByLanguage(animalDef.name));
                InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, delegate(string path, object obj, object param) {
                    Texture t = obj as Texture;
                    if (t != null && TexAnimal != null) {
                        TexAnimal.mainTexture = t;
                    }
                });
            } else {
                // Only this branch toggles Crowm; it is never reset elsewhere in this class.
                if (mData.prop.type == Prop.TYPE_CROWM) {
                    Crowm.gameObject.SetActive(true);
                }
                else {
                    Crowm.gameObject.SetActive(false);
                }
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280019), GameTool.GetStringByLanguage(mData.prop.name));
                InstanceMng.instance.resLoader.GetUITex(mData.prop.icon, delegate(string path, object obj, object param) {
                    Texture t = obj as Texture;
                    if (t != null && TexProp != null) {
                        TexProp.mainTexture = t;
                    }
                });
            }
        }
        else if (mData.type == ActivityItem.TYPE_ACTIVITY) {
            // limit works as a sub-activity code. The same values choose the screen in EnterIcon:
            // 20 opens RESTAURANT, 10 GLOBAL_BUY, 9 COLLECT, 22 CLIMBTOWER, and 1, 3, 6 and 11
            // share icon_26.
            if (mData.limit == 20) {
                labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(280058), mData.name);
                iconName = "icon_38";
            }
            else if (mData.limit == 10) {
                labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(280058), mData.name);
                iconName = "icon_40";
            }else if (mData.limit == 9) {
                labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(280058), mData.name);
                iconName = "icon_41";
            }else if (mData.limit == 22) {
                labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(280058), mData.name);
                iconName = "icon_39";
            }else if (mData.limit == 0){
                // limit 0 and any unlisted limit use the target-based template instead of the item
                // name.
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280047),mData.target);
                iconName = "icon_26";
            } else if (mData.limit == 1) {
                labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(280058), mData.name);
                iconName = "icon_26";
            } else if (mData.limit == 3) {
                labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(280058), mData.name);
                iconName = "icon_26";
            } else if (mData.limit == 6) {
                labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(280058), mData.name);
                iconName = "icon_26";
            } else if (mData.limit == 11) {
                labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(280058), mData.name);
                iconName = "icon_26";
            }else {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280047),mData.target);
                iconName = "icon_26";
            }
        }
        else if (mData.type == ActivityItem.TYPE_USER_QUEST) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280042), mData.target);
            iconName = "icon_31";
        }
        else if (mData.type == ActivityItem.TYPE_SHARE) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280049), mData.target);
            iconName = "icon_37";
        }
        else if (mData.type == ActivityItem.TYPE_SHIPPING_ENTER) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280057), mData.target);
            iconName = "icon_42";
        }
        else if (mData.type == ActivityItem.TYPE_SHIPPING_SAIL) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280050), mData.target);
            iconName = "icon_42";
        }
        else if (mData.type == ActivityItem.TYPE_BOOTH_ENTER) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280051), mData.target);
            iconName = "icon_32";
        }
        else if (mData.type == ActivityItem.TYPE_USER_QUEST_ENTER) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280052), mData.target);
            iconName = "icon_31";
        }
        else if (mData.type == ActivityItem.TYPE_ADVERT_ENTER) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280053), mData.target);
            iconName = "icon_33";
        }
        else if (mData.type == ActivityItem.TYPE_PROP_MIX_ENTER) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280054), mData.target);
            iconName = "icon_15";
        }
        else if (mData.type == ActivityItem.TYPE_CATEGORY_ENTER) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280055), mData.target);
            iconName = "icon_17";
        }
        else if (mData.type == ActivityItem.TYPE_USER_LINK_REWARD) {
            labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280056), mData.target);
            iconName = "general_jihuohezi";
        }
        else if (mData.type == ActivityItem.TYPE_FUSION_ENTER) {
            labelDescribe.text = InstanceMng.instance.GetDesc(280059);
            iconName = "icon_44";
        }
        else if (mData.type == ActivityItem.TYPE_FUSION_FUSE) {
            labelDescribe.text = InstanceMng.instance.GetDesc(280060);
            iconName = "icon_44";
        }
        else if (mData.type == ActivityItem.TYPE_ACTIVITY_ENTER) {
            // Unlike TYPE_ACTIVITY, the name is localized through GetStringByLanguage here, and
            // there is no branch for limit 0 or other values, so those keep the earlier
            // description and icon.
            if (mData.limit == 20) {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280061), GameTool.GetStringByLanguage(mData.name));
                iconName = "icon_38";
            }
            else if (mData.limit == 10) {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280061), GameTool.GetStringByLanguage(mData.name));
                iconName = "icon_40";
            } else if (mData.limit == 9) {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280061), GameTool.GetStringByLanguage(mData.name));
                iconName = "icon_41";
            } else if (mData.limit == 22) {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280061), GameTool.GetStringByLanguage(mData.name));
                iconName = "icon_39";
            } else if (mData.limit == 1) {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280061), GameTool.GetStringByLanguage(mData.name));
                iconName = "icon_26";
            } else if (mData.limit == 3) {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280061), GameTool.GetStringByLanguage(mData.name));
                iconName = "icon_26";
            } else if (mData.limit == 6) {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280061), GameTool.GetStringByLanguage(mData.name));
                iconName = "icon_26";
            } else if (mData.limit == 11) {
                labelDescribe.text = String.Format(InstanceMng.instance.GetDesc(280061), GameTool.GetStringByLanguage(mData.name));
                iconName = "icon_26";
            }
        }
        // The returned name goes straight into spriteIcon.spriteName; for texture-based items it
        // is whatever iconName already held.
        return iconName;
    }

    /// <summary>
    /// Maps the stored type to a UI state, sometimes setting uiInfo fields first so the target
    /// screen opens on a chosen tab or item. Types with no branch do nothing.
    /// </summary>
    void EnterIcon(int type) {
        // 前往好友界面
        if (type == ActivityItem.TYPE_ADD_FRIEND) {
            InstanceMng.instance.uiMng.SetState(UIState.LOBBY_FRIENDS);
        }
        else if (type == ActivityItem.TYPE_BOOTH_DEAL) {
            InstanceMng.instance.uiMng.SetStateWithCheck(UIState.BOOTH);
        }
            // 前往购买界面
        else if (type == ActivityItem.TYPE_BUY) {
            // The order of the checks matters: generic animal market, then generic prop market,
            // then a specific animal, and only then mData.prop, which the last branch reads
            // without a null check.
            if (mData.limit == ActivityItem.DETAIL_TYPE_MARKET_ANIMAL && mData.animalDefId == 0) {
                InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_ANIMAL;
            } else if (mData.limit == ActivityItem.DETAIL_TYPE_MARKET_PROP && mData.prop == null) {
                InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_FOOD;
            } else if (mData.animalDefId != 0) {
                var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
                // The id is read from the looked-up definition rather than mData.animalDefId, so
                // GetAnimalDef must return a definition for that id.
                InstanceMng.instance.uiInfo.marketAnimalDefId = animalDef.id;
                InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_ANIMAL;
            } else {
                // Food props open the food tab on that prop. Any other prop opens the animal tab
                // on the prop's animalDefId.
                if (mData.prop.type == Prop.TYPE_FOOD) {
                    InstanceMng.instance.uiInfo.marketFoodId = mData.prop.id;
                    InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_FOOD;
                }
                else {
                    InstanceMng.instance.uiInfo.marketAnimalDefId = mData.prop.animalDefId;
                    InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_ANIMAL;
                }
            } InstanceMng.instance.uiMng.SetState(UIState.MARKET);
        }
            // 前往签到界面
        else if (type == ActivityItem.TYPE_CHECKIN_COUNT) {
            InstanceMng.instance.uiMng.SetState(UIState.CHECKIN);
        }
            // 前往宝箱界面
        else if (type == ActivityItem.TYPE_CHEST) {
            InstanceMng.instance.uiMng.SetStateWithCheck(UIState.CHEST);
        }
        else if (type == ActivityItem.TYPE_COST_DIAMOND) {
            InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
        }
            // 返回上一界面
        else if (type == ActivityItem.TYPE_EXP_UPGRADE) {
            InstanceMng.instance.uiMng.PopState();
        }
        else if (type == ActivityItem.TYPE_FEED) {
            InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
        }
        else if (type == ActivityItem.TYPE_GET) {
            // A get item with no animal and no prop simply returns to the lobby; for a prop the
            // target depends on whether the player already owns the prop's animal.
            if (mData.animalDefId == 0 && mData.prop == null) {
                InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
            } else {
                var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
                if (mData.animalDefId != 0) {
                    InstanceMng.instance.uiInfo.marketAnimalDefId = animalDef.id;
                    InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_ANIMAL;
                    InstanceMng.instance.uiMng.SetState(UIState.MARKET);
                }
                else if (mData.prop != null) {
                    // No owned animal means the market is opened on that animal; an owned one
                    // opens the store when it is stored, or the lobby when it is being fed.
                    var animal = InstanceMng.instance.GetLogicModule<IAnimal>().HasAnimal(mData.prop.animalDefId);
                    if(animal == null) {
                        InstanceMng.instance.uiInfo.marketAnimalDefId = mData.prop.animalDefId;
                        InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_ANIMAL;
                        InstanceMng.instance.uiMng.SetState(UIState.MARKET);
                    }else if(animal.state == Animal.STATE_STORE) {
                        InstanceMng.instance.uiInfo.selectStoreType = StoreType.ST_ANIMAL;
                        InstanceMng.instance.uiMng.SetState(UIState.STORE);
                    } else if (animal.state == Animal.STATE_FEEDING) {
                        InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
                    }
                    
                }
            }
        }
            // 前往商店界面
        else if (type == ActivityItem.TYPE_HAVE_ANIMAL) {
            InstanceMng.instance.uiMng.SetState(UIState.STORE);
        }
        else if (type == ActivityItem.TYPE_LOGIN_COUNT) {
            InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
        }
            // 返回上一界面
        else if (type == ActivityItem.TYPE_MONEY) {
            InstanceMng.instance.uiMng.PopState();
        }
        else if (type == ActivityItem.TYPE_PROP_MIX) {
            // A mix item that names only a prop opens no screen, because neither condition here
            // matches it.
            if (mData.limit == 0 && mData.animalDefId == 0 && mData.prop == null) {
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
            } else if (mData.animalDefId != 0) {
                var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
                InstanceMng.instance.uiInfo.mixAnimalDefId = animalDef.id;
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
            }
        }
            // 前往商店界面
        else if (type == ActivityItem.TYPE_STORAGE_UPGRADE) {
            InstanceMng.instance.uiMng.SetState(UIState.STORE);
        }
        else if (type == ActivityItem.TYPE_SUBMIT) {
            InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
        }
            // 前往好友界面
        else if (type == ActivityItem.TYPE_VISIT_FRIEND) {
            InstanceMng.instance.uiMng.SetState(UIState.LOBBY_FRIENDS);
        }
            // 前往好友界面
        else if (type == ActivityItem.TYPE_VISIT_NPC) {
            InstanceMng.instance.uiMng.SetState(UIState.LOBBY_FRIENDS);
        }
            // 前往商店界面
        else if (type == ActivityItem.TYPE_RELEASE_ANIMAL) {
            InstanceMng.instance.uiMng.SetState(UIState.STORE);
        }
        else if (type == ActivityItem.TYPE_USER_QUEST) {
            InstanceMng.instance.uiMng.SetState(UIState.QUEST);
        }
        else if (type == ActivityItem.TYPE_ACTIVITY || type == ActivityItem.TYPE_ACTIVITY_ENTER) {
            // Both activity types share this limit-to-screen table; a limit with no branch does
            // nothing.
            if (mData.limit == 0) {
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ACTIVITY);
            }
            else if (mData.limit == 1) {
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.GROUP_BUY);
            } else if (mData.limit == 3) {
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.QUEST);
            } else if (mData.limit == 6) {
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
            } else if (mData.limit == 9) {
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.COLLECT);
            } else if (mData.limit == 10) {
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.GLOBAL_BUY);
            } else if (mData.limit == 11) {
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.GENERAL_ACTIVITY);
            } else if (mData.limit == 20) {
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.RESTAURANT);
            } else if (mData.limit == 22) {
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.CLIMBTOWER);
            }
        }
            // 前往个人岛屿
        else if (type == ActivityItem.TYPE_SHARE) {
            InstanceMng.instance.uiMng.SetState(UIState.ISLAND);
        }
            // 前往发货
        else if (type == ActivityItem.TYPE_SHIPPING_ENTER || type == ActivityItem.TYPE_SHIPPING_SAIL) {
            // The shipping screen is pointed at the main user's own id before it opens.
            InstanceMng.instance.uiInfo.shippingUserId = User.mainUser.id;
            InstanceMng.instance.uiMng.SetStateWithCheck(UIState.SHIPPING);
        }
            // 前往货摊
        else if (type == ActivityItem.TYPE_BOOTH_ENTER) {
            InstanceMng.instance.uiMng.SetStateWithCheck(UIState.BOOTH);
        }
        else if (type == ActivityItem.TYPE_USER_QUEST_ENTER) {
            InstanceMng.instance.uiMng.SetState(UIState.QUEST);
        }
            // 前往广告牌
        else if (type == ActivityItem.TYPE_ADVERT_ENTER) {
            InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ADVERT);
        }
            // 前往制药
        else if (type == ActivityItem.TYPE_PROP_MIX_ENTER) {
            InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
        }
            // 前往图鉴
        else if (type == ActivityItem.TYPE_CATEGORY_ENTER) {
            InstanceMng.instance.uiMng.SetStateWithCheck(UIState.BOOK);
        }
        else if (type == ActivityItem.TYPE_USER_LINK_REWARD) {
            InstanceMng.instance.uiMng.SetStateWithCheck(UIState.LOBBY_FRIENDS);
        }

        else if (type == ActivityItem.TYPE_FUSION_ENTER || type == ActivityItem.TYPE_FUSION_FUSE) {
            InstanceMng.instance.uiMng.SetStateWithCheck(UIState.FUSION);
        }
    }
}
