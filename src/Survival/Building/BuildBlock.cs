/*
 * Base component for placeable building blocks, with two ways to bring a block in. MyInit starts
 * placement: it adds a BuildBlockMoving component, which re-runs ChecksCanBuild on every physics
 * step and tints the block green or red. LoadObject instead restores a saved block straight into
 * its placed state. A placement is valid only when both hold: a subclass GetCellPos has snapped
 * the position and cleared isInvalidPos, and the subclass Checks override, built on
 * CheckCollision, CheckDown and CheckBack, passes. Select(false) ends placement: it turns
 * colliders back on, removes the mover and runs DestroyObjectAction. The clicked block, the piece
 * this one attaches to, is looked up lazily by id through the spawn controller.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Survival.Building
{
    public class BuildBlock : UniqueObject
    {
        /// <summary>
        /// Used only in CheckCollision; together with the extra 0.8 factor there, the overlap box's
        /// half extents come to 0.34 of blockSize.
        /// </summary>
        private const float blockSizeScale = 0.85F;
        private Vector3 _blockSize = Vector3.zero;
        /// <summary>
        /// Read once from the BoxCollider's local size, not its world size. A zero vector means
        /// "not read yet", so a collider whose size really is zero is read again on every access.
        /// </summary>
        public Vector3 blockSize
        {
            get
            {
                if(_blockSize == Vector3.zero)
                {
                    var collider = GetComponent<BoxCollider>();
                    _blockSize = collider.size;
                }
                return _blockSize;
            }
            set => _blockSize = value;
        }
        private Vector3 _blockCenter = Vector3.zero;
        /// <summary>
        /// Cached the same way as blockSize, from the BoxCollider's local center. A center of
        /// exactly zero is therefore fetched from the collider each time.
        /// </summary>
        public Vector3 blockCenter
        {
            get
            {
                if(_blockCenter == Vector3.zero)
                {
                    var collider = GetComponent<BoxCollider>();
                    _blockCenter = collider.center;
                }
                return _blockCenter;
            }
            set => _blockCenter = value;
        }
        /// <summary>
        /// Unique id of the block this one is attached to. MyInit sets it to -1; LoadObject takes
        /// it from the template's childId.
        /// </summary>
        private int clickObjectId;
        private BuildBlock _clickObject = null;
        /// <summary>
        /// While no block is cached, every read asks the spawn controller to resolve clickObjectId,
        /// so the lookup repeats until it returns a block.
        /// </summary>
        public BuildBlock clickObject
        {
            get
            {
                if(_clickObject == null)
                {
                    _clickObject = SceneIsland.instance.spawnBuildingController.GetBuildBlock(clickObjectId);
                }
                return _clickObject;
            }
            set => _clickObject = value;
        }

        private Transform _colorMesh = null;
        /// <summary>
        /// Only the first child counts, and only if it is named exactly "ColorMesh". Otherwise the
        /// getter returns null and checks again on the next access.
        /// </summary>
        public Transform colorMesh
        {
            get
            {
                if(_colorMesh == null && transform.childCount > 0)
                {
                    _colorMesh = transform.GetChild(0);
                    if(_colorMesh.name.CompareTo("ColorMesh") !=0)
                    {
                        _colorMesh = null;
                    }
                }
                return _colorMesh;
            }
            set => _colorMesh = value;
        }

        private BuildBlockMoving Moving;

        /////////////////////////////////////
        // Variables and Getter/Setter ////
        ///////////////////////////////////
        public bool autorotat = true;
        public byte buildType;
        public bool canBuild;
        public bool isInvalidPos = true;

        private bool collFlag = false;
        private bool isSelect = false;

        /// <summary>
        /// Restores a saved block into its final placed state, without going through placement
        /// mode.
        /// </summary>
        public void LoadObject(byte type, string name, BuildingTemplate buildTemp)
        {
            /// 절대 수정 금지 ///////////////
            InitObjectAction();

            /////////////////////////////////
            // 초기화 ////////////////////////
            SetMoving(false);
            isInvalidPos = false;
            canBuild = true;

            // 변수 정리 /////////////////////
            buildType = type;
            this.name = name;
            uniqueId = buildTemp.buildingUniqueId;
            clickObjectId = buildTemp.childId;
            typeId = buildTemp.buildingId;
            SetColliderEnable(true);
            Select(false);
            /// 절대 수정 금지 ///////////////
            DestroyObjectAction();
        }

        /// <summary>
        /// Starts placement mode. The mover re-checks the block each physics step, and the block
        /// starts red because isInvalidPos stays true until a GetCellPos override snaps it.
        /// </summary>
        public void MyInit(byte type, string name, int id)
        {
            SetMoving(true);

            isInvalidPos = true;

            buildType = type;
            this.name = name;
            uniqueId = id;

            clickObjectId = -1;
            // Obstacles and non-trigger colliders are switched off so the moving block neither
            // carves the NavMesh nor blocks physics while it is dragged.
            SetObstacle(false);
            InitObjectAction();
            SetColliderEnable(false);
            SetCanBuild(false);
            ChecksCanBuild();
        }

        /// <summary>
        /// A null argument is ignored, so the previously attached block and its id stay as they
        /// were.
        /// </summary>
        public void SetClickObj(BuildBlock clickObj)
        {
            if(clickObj == null)
            {
                return;
            }
            clickObjectId = clickObj.uniqueId;
            clickObject = clickObj;
        }

        ///////// 초기 함수 ///////////////////////////////////////////
        public void SetCanBuild(bool flag)
        {
            canBuild = flag;
            if(flag)
            {
                SetMaterialColor(Color.green);
            }
            else
            {
                SetMaterialColor(Color.red);
            }
        }

        /// <summary>
        /// The first Select(true) marks the block and tints it blue. A second Select(true) while it
        /// is still selected asks the player to despawn this building by uniqueId. Select(false)
        /// clears the tint and, if the block is still in placement mode, finishes placement.
        /// </summary>
        public void Select(bool flag)
        {
            if(flag)
            {
                if(isSelect)
                {
                    MyPlayer.instance.BuildingDespawn(uniqueId);
                }
                else
                {
                    isSelect = true;
                    SetMaterialColor(Color.blue);
                }

            }
            else
            {
                isSelect = false;
                SetMaterialColor(Color.white);
                SetColliderEnable(true);
                if(Moving != null)
                {
                    SetMoving(false);
                    DestroyObjectAction();
                }
            }
        }
        /// <summary>
        /// Destroys the block only when the last check failed. A valid block is left in place as it
        /// is.
        /// </summary>
        public void BuildObject()
        {
            if(!canBuild)
            {
                Destroy(gameObject);
            }
        }

        /////////////////////// 함수 ///////////////////////////////////
        private void SetMaterialColor(Color color)
        {
            if(colorMesh != null)
            {
                var colorMeshRendere = colorMesh.GetComponent<MeshRenderer>();
                if(color == Color.white)
                {
                    colorMesh.gameObject.SetActive(false);
                }
                else
                {
                    colorMesh.gameObject.SetActive(true);
                    var oldColor = colorMeshRendere.material.GetColor("_Color");
                    color.a = oldColor.a;
                    colorMeshRendere.material.SetColor("_Color", color);
                }
            }
            else
            {
                var MeshRenderers = transform.GetComponentsInChildren<MeshRenderer>();
                foreach(var mesh in MeshRenderers)
                {
                    color.a = mesh.material.GetColor("_Color").a;
                    mesh.material.SetColor("_Color", color);
                }
            }
        }

        /// <summary>
        /// GetComponentsInChildren also returns the root's own obstacle, so the root is set twice;
        /// the result is the same.
        /// </summary>
        private void SetObstacle(bool value)
        {
            var mainNav = transform.GetComponent<NavMeshObstacle>();
            if(mainNav != null)
            {
                mainNav.enabled = value;
            }

            var navs = transform.GetComponentsInChildren<NavMeshObstacle>();

            if(navs != null)
            {
                foreach(var nav in navs)
                {
                    nav.enabled = value;
                }
            }
        }

        protected virtual void InitObjectAction()
        {

        }
        /// <summary>
        /// Final step of placing or loading a block: it lights any FireObject and turns the NavMesh
        /// obstacles on. Overrides call this base first, then show their own hidden parts.
        /// </summary>
        protected virtual void DestroyObjectAction()
        {
            var fire = GetComponent<FireObject>();
            if(fire)
            {
                fire.SetFireActive(true);
            }

            SetObstacle(true);
        }

        protected virtual bool Checks()
        {
            return true;
        }
        /// <summary>
        /// Base behavior: the position is kept as given and is always treated as valid. Subclasses
        /// that attach to a clicked block override this and set isInvalidPos themselves.
        /// </summary>
        public virtual Vector3 GetCellPos(Vector3 Pos)
        {
            isInvalidPos = false;
            return Pos;
        }

        /// <summary>
        /// Reduces a direction to a unit vector on its dominant axis. For example, (0.8, 0.6, 0)
        /// gives (1, 0, 0). Because the tests are strict, ties fall through to z: (0.5, 0.5, 0.7)
        /// gives (0, 0, 1). A direction with no single winner and z equal to 0 gives the zero
        /// vector.
        /// </summary>
        public virtual Vector3 FindMaxValue(Vector3 newPos)
        {
            if(Mathf.Abs(newPos.x) > Mathf.Abs(newPos.y) && Mathf.Abs(newPos.x) > Mathf.Abs(newPos.z))
            {
                newPos.x = newPos.x / Mathf.Abs(newPos.x);
                newPos.y = newPos.z = 0;
            }
            else if(Mathf.Abs(newPos.y) > Mathf.Abs(newPos.x) && Mathf.Abs(newPos.y) > Mathf.Abs(newPos.z))
            {
                newPos.y = newPos.y / Mathf.Abs(newPos.y);
                newPos.x = newPos.z = 0;
            }
            else
            {
                if(newPos.z != 0)
                {
                    newPos.z = newPos.z / Mathf.Abs(newPos.z);
                }
                newPos.x = newPos.y = 0;
            }

            return newPos;
        }

        /// <summary>
        /// Only non-trigger colliders are switched, including any on this GameObject itself;
        /// trigger colliders keep their state.
        /// </summary>
        public virtual void SetColliderEnable(bool flag)
        {
            Collider[] cols = GetComponentsInChildren<Collider>();
            foreach(var col in cols)
            {
                if(!col.isTrigger)
                {
                    col.enabled = flag;
                }
            }
        }

        public virtual void SetTriggerEnable(bool flag)
        {
            Collider[] cols = GetComponentsInChildren<Collider>();
            foreach(var col in cols)
            {
                if(col.isTrigger)
                {
                    col.enabled = flag;
                }
            }
        }

        public void SetMoving(bool value)
        {
            if(!value)
            {
                if(Moving != null)
                {
                    Destroy(Moving);
                }
            }
            else
            {
                if(Moving == null)
                {
                    Moving = gameObject.AddComponent<BuildBlockMoving>();
                }
                Moving.buildBlock = this;
            }
        }

        /// <summary>
        /// Checks is skipped whenever the position is invalid, and the result sets both canBuild
        /// and the green or red tint.
        /// </summary>
        public void ChecksCanBuild()
        {
            bool isok = !isInvalidPos;
            isok = isok && Checks();
            SetCanBuild(isok);
        }
        /////////////////////// 체크 / 게터 함수 ///////////////////////////////////
        public int CheckDown(string[] nonColName)
        {
            var tempPos = transform.position;
            tempPos.y += blockSize.y;
            var length = blockSize.y * 1.5F;
            return CheckSide(tempPos, -transform.up, length, nonColName);
        }

        /// <summary>
        /// The ray starts half a block depth in front of the pivot and runs one full depth
        /// backward. With a depth of 2, it covers +1 to -1 along forward.
        /// </summary>
        public int CheckBack(string[] nonColName)
        {
            var length = blockSize.z;
            var tempPos = transform.position;
            tempPos += transform.forward * length / 2.0f;

            return CheckSide(tempPos, -transform.forward, length, nonColName);
        }

        /// <summary>
        /// Returns -1 if any hit's name contains one of nonColName, 1 if there are other hits, and
        /// 0 for no hits. Any excluded hit makes the result -1, whatever the hit order. Only
        /// colliders on this block's own GameObject are ignored; colliders on its children are not.
        /// </summary>
        private int CheckSide(Vector3 StartPos, Vector3 StartDir, float length, string[] nonColName)
        {
            int sideResult = 0;
            if(BuildSettings.isDebug)
            {
                Debug.DrawLine(StartPos, StartPos + StartDir * length, Color.green);
            }

            var ray = new Ray(StartPos, StartDir);
            var hits = Physics.RaycastAll(ray, length);

            foreach(var hit in hits)
            {
                if(!gameObject.Equals(hit.collider.gameObject))
                {
                    bool isNonCol = false;
                    var name = hit.collider.name;

                    foreach(var str in nonColName)
                    {
                        if(name.Contains(str))
                        {
                            isNonCol = true;
                            break;
                        }
                    }

                    if(isNonCol)
                    {
                        return -1;
                    }

                    sideResult = 1;
                }
            }

            return sideResult;
        }

        /// <summary>
        /// Returns true for a collision. It first asks the spawn controller about this buildType
        /// and position. When buildType is 2, nothing else is tested. Otherwise an oriented overlap
        /// box is checked against a fixed list of names and tags, and any exception also counts as
        /// a collision.
        /// </summary>
        public bool CheckCollision()
        {
            if(SceneIsland.instance.spawnBuildingController.CheckPosition(buildType, transform.position))
            {
                return true;
            }

            if(buildType == 2)
            {
                return false;
            }

            try
            {
                // For a size of 4, the half extent is 4 × 0.85 / 2 × 0.8 = 1.36. The box is
                // therefore 2.72 wide, smaller than the block, so touching neighbors are not
                // counted.
                var halfExtents = blockSize * blockSizeScale / 2.0f * 0.8f;
                var center = transform.TransformPoint(blockCenter);
                var colliders = Physics.OverlapBox(center, halfExtents, transform.rotation);

                string name = string.Empty;// 치려는 타입이 이름에 포함 되면 안된다
                string tag = string.Empty; // 치려는 타입이 태그에 포함 되면 안된다

                string[] CheckList = { "House", "Animal", "StaticResource", "Clay", "NYGift", "Iron", "Sand", "BigStone", "BigTrees", "NormTrees", "Bush" };

                foreach(var col in colliders)
                {
                    // Skips this block and its direct children. Deeper descendants are still
                    // tested.
                    if(transform.Equals(col.transform) || transform.Equals(col.transform.parent))
                        continue;

                    name = col.name;
                    tag = col.tag;

                    foreach(var checkName in CheckList)
                    {
                        // The name or tag must match an entry exactly; containing it is not
                        // enough.
                        if(name.CompareTo(checkName) == 0 || tag.CompareTo(checkName) == 0)
                        {
                            Debug.Log($"{tag} {name}");
                            return true;
                        }
                    }
                }
            }
            catch
            {
                return true;
            }

            return false;
        }

        public int GetClickObjectId()
        {
            return clickObjectId;
        }

        /// <summary>
        /// For buildType 1, the position is taken from the clicked block, recursively. A wall
        /// stacked on a wall standing on a floor reports the floor's position. If there is no
        /// clicked block, the result is Vector3.zero.
        /// </summary>
        public Vector3 GetPosition()
        {
            if(buildType != 1)
            {
                return transform.position;
            }
            else
            {
                if(!clickObject)
                {
                    return Vector3.zero;
                }
                else
                {
                    return clickObject.GetPosition();
                }
            }
        }

        public Vector3 GetRealPosition()
        {
            return transform.position;
        }

        public Quaternion GetRotation()
        {
            return transform.rotation;
        }

        /// <summary>
        /// Builds the localization key from the GameObject name. For example, a block named Floor
        /// looks up "#GameIconFloorInfo".
        /// </summary>
        public string GetName()
        {
            return Localization.GetText($"#GameIcon{name}Info");
        }
    }
}
