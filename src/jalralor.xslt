<?xml version="1.0" encoding="utf-8"?>
<!--
  JALRALOR: turns the document JALRALORLoadAndParse builds into the Crudes document that
  ParseToAssayManager reads. The parser already writes the Cut (P attributes, IBP and EBP, the
  Yield rows and the property rows), the DistillationInput, GCInput and BulkLightEndInfo blocks;
  property names come as the sheet's labels with spaces and signs removed (DENSITY@15°C is
  DENSITY15C), and a bulk name also carries its parameter text (KINEMATICVISCOSITY20). This sheet
  renames the labels that stand for assay properties, sets their units, turns the open end "EBP"
  of a "350+" range into the FBP word and writes the H2S light end as the component list names it.
  Any other label is copied under its own name.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml"/>

  <xsl:variable name="upper" select="'ABCDEFGHIJKLMNOPQRSTUVWXYZ'"/>
  <xsl:variable name="lower" select="'abcdefghijklmnopqrstuvwxyz'"/>

  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>

  <xsl:template match="InputOptionInfo"/>

  <!-- The parser leaves BulkProperty out when the workbook has no crude sheet. -->
  <xsl:template match="Crude">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
      <xsl:if test="not(BulkProperty)">
        <BulkProperty/>
      </xsl:if>
    </xsl:copy>
  </xsl:template>

  <xsl:template match="@FBP[. = 'EBP']">
    <xsl:attribute name="FBP">FBP</xsl:attribute>
  </xsl:template>

  <xsl:template match="Crude/Cut/EBP" priority="1">
    <FBP>
      <xsl:copy-of select="@*"/>
      <xsl:for-each select="*">
        <xsl:element name="{name()}">
          <xsl:choose>
            <xsl:when test=". = 'EBP'">FBP</xsl:when>
            <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
          </xsl:choose>
        </xsl:element>
      </xsl:for-each>
    </FBP>
  </xsl:template>

  <xsl:template match="Component/@Label[. = 'H2S']">
    <xsl:attribute name="Label">HYDROGEN-SULFIDE</xsl:attribute>
  </xsl:template>

  <xsl:template match="Crude/Cut/IBP" priority="1">
    <xsl:copy-of select="."/>
  </xsl:template>

  <!-- Yield rows are named by their unit: "% m/m" or "% v/v". -->
  <xsl:template match="Crude/Cut/Yield" priority="1">
    <xsl:call-template name="property">
      <xsl:with-param name="label" select="concat('YIELD', translate(@Unit, ' ', ''))"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="Crude/Cut/*">
    <xsl:call-template name="property">
      <xsl:with-param name="label" select="name()"/>
    </xsl:call-template>
  </xsl:template>

  <!-- A bulk name ends with its parameter text, and with F when the parameter unit is F. -->
  <xsl:template match="BulkProperty/*">
    <xsl:call-template name="property">
      <xsl:with-param name="label" select="substring(name(), 1, string-length(name()) - string-length(@ParameterValue) - string-length(@ParameterUnit[. = 'F']))"/>
    </xsl:call-template>
  </xsl:template>

  <!-- Writes the current property element under the host name of label, with the unit normalised
       and a parameter given as "20C" written as 20. -->
  <xsl:template name="property">
    <xsl:param name="label"/>
    <xsl:variable name="n" select="translate($label, $lower, $upper)"/>
    <xsl:variable name="u" select="translate(@Unit, concat($upper, ' '), $lower)"/>
    <xsl:variable name="byVol" select="$u = '%v/v' or $u = 'vol%'"/>
    <xsl:variable name="name">
      <xsl:choose>
        <xsl:when test="$n = 'YIELD%M/M'">CutYieldByWt</xsl:when>
        <xsl:when test="$n = 'YIELD%V/V'">CutYieldByVol</xsl:when>
        <xsl:when test="$n = 'DENSITY15C'">StdLiquidDensity</xsl:when>
        <xsl:when test="$n = 'API' or $n = 'APIGRAVITY'">API_Gravity</xsl:when>
        <xsl:when test="$n = 'SULPHUR' or $n = 'SULPHURTOTAL' or $n = 'SULFUR'">SulfurByWt</xsl:when>
        <xsl:when test="$n = 'MERCAPTANSULPHUR'">MercaptanSulfurByWt</xsl:when>
        <xsl:when test="$n = 'NITROGEN' or $n = 'NITROGENTOTAL'">NitrogenByWt</xsl:when>
        <xsl:when test="$n = 'BASICNITROGEN'">BasicNitrogenByWt</xsl:when>
        <xsl:when test="$n = 'HYDROGEN'">HydrogenByWt</xsl:when>
        <xsl:when test="$n = 'CARBON'">CarbonByWt</xsl:when>
        <xsl:when test="$n = 'KINEMATICVISCOSITY'">KinematicViscosity</xsl:when>
        <xsl:when test="$n = 'POURPOINT' or $n = 'POURP'">PourPoint</xsl:when>
        <xsl:when test="$n = 'CLOUDPOINT' or $n = 'CLOUDP'">CloudPoint</xsl:when>
        <xsl:when test="$n = 'FREEZINGPOINT' or $n = 'FREEZINGP'">FreezePoint</xsl:when>
        <xsl:when test="$n = 'SMOKEPOINT' or $n = 'SMOKEP'">SmokePt</xsl:when>
        <xsl:when test="$n = 'ANILINEPOINT' or $n = 'ANILINEP'">AnilinePoint</xsl:when>
        <xsl:when test="$n = 'FLASHPOINT' or $n = 'FLASHP'">FlashPoint</xsl:when>
        <xsl:when test="$n = 'REIDVAPOURPRESSURE' or $n = 'RVP'">RVP</xsl:when>
        <xsl:when test="$n = 'ACIDITYTOTAL' or $n = 'NEUTRALIZATIONVALUE'">TotalAcidNumber</xsl:when>
        <xsl:when test="$n = 'NICKEL'">NickelByWt</xsl:when>
        <xsl:when test="$n = 'VANADIUM'">VanadiumByWt</xsl:when>
        <xsl:when test="$n = 'IRON'">IronByWt</xsl:when>
        <xsl:when test="$n = 'COPPER'">CopperByWt</xsl:when>
        <xsl:when test="$n = 'SODIUM'">SodiumByWt</xsl:when>
        <xsl:when test="$n = 'ASPHALTENES' or $n = 'ASPHALTENESC7'">AsphalteneByWt</xsl:when>
        <xsl:when test="$n = 'ASPHALTENESC5'">PentaneInsolublesByWt</xsl:when>
        <xsl:when test="$n = 'CONRADSONCARBON'">ConradsonCarbonByWt</xsl:when>
        <xsl:when test="$n = 'MICROCARBONRESIDUE'">MicroCarbonResidueByWt</xsl:when>
        <xsl:when test="$n = 'WATER'">WaterByWt</xsl:when>
        <xsl:when test="$n = 'SEDIMENTS'">MudByWt</xsl:when>
        <xsl:when test="$n = 'SALT'">SaltByWt</xsl:when>
        <xsl:when test="$n = 'WAX'">WaxContent</xsl:when>
        <xsl:when test="$n = 'MOLECULARWEIGHT'">MolecularWeight</xsl:when>
        <xsl:when test="$n = 'CETANEINDEX'">CetaneIndex</xsl:when>
        <xsl:when test="$n = 'RON'">RONClear</xsl:when>
        <xsl:when test="$n = 'MON'">MONClear</xsl:when>
        <xsl:when test="$n = 'REFRACTIVEINDEX'">RefractIdx</xsl:when>
        <xsl:when test="$n = 'PENETRATION'">Penetration</xsl:when>
        <xsl:when test="$n = 'PARAFFINS' and $byVol">ParaffinsByVol</xsl:when>
        <xsl:when test="$n = 'PARAFFINS'">ParaffinsByWt</xsl:when>
        <xsl:when test="$n = 'NAPHTHENES' and $byVol">NaphthenesByVol</xsl:when>
        <xsl:when test="$n = 'NAPHTHENES'">NaphthenesByWt</xsl:when>
        <xsl:when test="$n = 'AROMATICS' and $byVol">AromByVol</xsl:when>
        <xsl:when test="$n = 'AROMATICS'">AromByWt</xsl:when>
        <xsl:when test="$n = 'OLEFINS'">OlefinsByVol</xsl:when>
        <xsl:otherwise><xsl:value-of select="$label"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:element name="{$name}">
      <xsl:copy-of select="@*"/>
      <xsl:attribute name="Unit">
        <xsl:choose>
          <xsl:when test="$u = '%m/m' or $u = 'wt%'">wt %</xsl:when>
          <xsl:when test="$byVol">vol %</xsl:when>
          <xsl:when test="$u = 'kg/l'">kg/l</xsl:when>
          <xsl:when test="$u = 'mm²/s' or $u = 'mm2/s'">cSt</xsl:when>
          <xsl:when test="$u = 'mgkoh/g'">mgKOH/g</xsl:when>
          <xsl:otherwise><xsl:value-of select="@Unit"/></xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:attribute name="ParameterValue">
        <xsl:value-of select="translate(@ParameterValue, 'C', '')"/>
      </xsl:attribute>
      <xsl:copy-of select="node()"/>
    </xsl:element>
  </xsl:template>
</xsl:stylesheet>
