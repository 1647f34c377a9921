/*
 * Culls spheres against a camera view volume. The volume is defined by a camera-to-world matrix,
 * near and far distances, a vertical field of view in degrees and an aspect ratio. updateParameter
 * stores these and derives four side-plane normals from the far-plane corners taken relative to
 * the eye; both constructors go through it, and it must run again whenever any parameter changes.
 * checkSphereBounding then tests a sphere against the near and far distances along the camera Z
 * axis and against the four side normals.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace DRATATIA
{
    /// <summary>
    /// 視錐台クラス。ビューボリューム使ったカリング用。
    /// </summary>
    class Frustum
    {
        //カメラの変換行列。viewMatrixの逆行列
        Matrix top;
        //下「法線」としているが、v1の法線定義とはちょっと違うので注意
        Vector3[] sideNormal = new Vector3[4];
        //正負のZ距離（視点原点から見たクリップ平面（ニアクリッピングとファークリッピングのこと）へのビュー空間でのZ距離）
        float nearZ;
        float farZ;
        //垂直画角(0-180.0f 度)
        float fov;
        //アスペクト比
        float aspectRatio;

        /// <summary>
        /// Identity camera with zero near, far and field of view, so every far-plane corner
        /// collapses onto the eye. Usable values have to come through updateParameter.
        /// </summary>
        public Frustum() {
            updateParameter(Matrix.Identity,0.0f, 0.0f, 0.0f, 1.0f);
        }

        public Frustum(Matrix top, float nearZ, float farZ, float fov, float aspectRatio) {
            updateParameter(top, nearZ, farZ, fov, aspectRatio);
        }

        /*!
         * デバイスのascpectRatioが変わるときとかに呼ばれる
         */
        public void updateParameter(Matrix top, float nearZ, float farZ, float fov, float aspectRatio)
        {
            this.top = top;
            this.nearZ = nearZ;
            this.farZ = farZ;
            this.fov = fov;
            this.aspectRatio = aspectRatio;
            
            Vector3 eye_pos = Vector3.TransformCoordinate(new Vector3(0,0,0),top);
            
            Vector3[] far = this.getFarPlaneVertex();
            Vector3[] planeVer = new Vector3[4];
            // Corners are reordered into a loop around the rectangle (+side+up, +side−up,
            // −side−up, −side+up), so neighbouring entries share an edge.
            planeVer[0] = far[0]; planeVer[1] = far[1]; planeVer[2] = far[3]; planeVer[3] = far[2];
            planeVer[0]-=eye_pos;
            planeVer[1]-=eye_pos;
            planeVer[2]-=eye_pos;
            planeVer[3]-=eye_pos;
            // Each normal is the cross product of two eye-to-corner vectors, so it is
            // perpendicular to the plane through the eye and one far-plane edge. The operand order
            // decides which side gives the positive dot product that checkSphereBounding treats as
            // outside.
            sideNormal[0] = Vector3.Normalize(Vector3.Cross(planeVer[1],planeVer[0]));//top
            sideNormal[1] = Vector3.Normalize(Vector3.Cross(planeVer[2],planeVer[1]));//right
            sideNormal[2] = Vector3.Normalize(Vector3.Cross(planeVer[3],planeVer[2]));//bottom
            sideNormal[3] = Vector3.Normalize(Vector3.Cross(planeVer[0],planeVer[3]));//left
        }

        private Vector3[] getFarPlaneVertex() {
            // π/2·fov/180 equals half of fov in radians; e.g. fov 90 gives tan 45° = 1. At
            // distance z the half-height is then z·tanFov, and the half-width is aspectRatio times
            // that.
            float tanFov = (float)Math.Tan((Math.PI/2*fov) / 180.0);
            return this.getPlaneVertex(tanFov, farZ);
        }

        /*!
         * 指定のtanFovとZ距離での平面の四隅の座標を返す
         * ベクトルの座標は、view座標系ではなくworld座標系で得られる
         */
        private Vector3[] getPlaneVertex(float tanFov, float z) {
            Matrix m = this.top;
            // TransformNormal brings the camera axes into world space without translation. The eye
            // position is the transformed origin.
            Vector3 up = z * tanFov*Vector3.TransformNormal(new Vector3(0,1,0),m);
            Vector3 side = aspectRatio * tanFov * z*Vector3.TransformNormal(new Vector3(1,0,0),m);
            Vector3 front = z*Vector3.TransformNormal(new Vector3(0,0,1),m);
            Vector3 eye_pos = Vector3.TransformCoordinate(new Vector3(0,0,0),m); 
            Vector3[] vers = new Vector3[4];

            //viewを逆方向に向けて
            vers[0] = (side + up - front) + eye_pos;
            vers[1] = (side - up - front) + eye_pos;
            vers[2] = (-side + up - front) + eye_pos;
            vers[3] = (-side - up - front) + eye_pos;
            return vers;
        }

        
        /*!
         * 球と視錐台の判定。ニア・ファーと側面4枚の平面で判定する
         */
        public bool checkSphereBounding(Vector3 center, float radius, bool flip) {
            // The test is conservative: it returns false only when the sphere lies wholly beyond a
            // single plane by more than its radius.
            Matrix m = this.top;
            Vector3 org = Vector3.TransformCoordinate(new Vector3(0,0,0),m);
            Vector3 vector   = center - org;

            Vector3 front = Vector3.TransformNormal(new Vector3(0,0,1),m);
            // d is the centre's distance along the camera's +Z axis, compared with nearZ and farZ
            // widened by radius; e.g. nearZ 1, farZ 100 and radius 2 accept d from −1 to 102.
            float d = Vector3.Dot(vector,front);
            //z方向のカリングはこれでOK
            if(d < nearZ - radius) return false;
            if(farZ + radius < d) return false;
     
            //視推体に直交するカリングプレーン
            if(flip) vector = -vector; 
            
            // The side planes were built from corners placed along −Z from the eye, and flip
            // mirrors the offset through the eye before these tests. Each test rejects when the
            // centre lies more than radius on the outer side of that unit-normal plane.
            if(Vector3.Dot(this.sideNormal[0],vector) > radius) return false;
            if(Vector3.Dot(this.sideNormal[1],vector) > radius) return false;
            if(Vector3.Dot(this.sideNormal[2],vector) > radius) return false;
            if(Vector3.Dot(this.sideNormal[3],vector) > radius) return false;

            return true;
        }
    }
}
